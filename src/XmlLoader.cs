/*
 * Downloads a config XML with WWW and reads the children of its config element into a name-to-text
 * dictionary of trimmed strings, then raises XmlLoadEvent with it. The coroutine polls isDone once
 * per frame against a wall-clock timeout. An empty url, a timeout, a download error or an XML
 * parse exception each raises XmlLoadFailEvent with the url instead. Init must be called to set
 * the static instance. LoadXml stops any running load before starting a new one.
 */
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using ParkingGame.Gameplay;
using MiniJSON;
using UnityEngine;
using PortCustoms;

/// <summary>
/// XMLオブジェクトを簡単に使用するための
/// シングルトンクラス
/// フィールドにとてもたくさん一つのXMLを読み込んでgetパラメータをつかい
/// ますが、それぞれにロードするのではなく一度のみロードし、
/// 他はこのデータを使うようにします。
/// </summary>
public delegate void XmlLoadDelegate(Dictionary<string, string> xmlParams);
/// <summary>
/// Receives the url that failed, unchanged, which may be null or empty.
/// </summary>
public delegate void XmlLoadFailDelegate(string xmlPath);

public class XmlLoader : MonoBehaviour
{

    /// <summary>
    /// Seconds allowed for the download before it is treated as failed.
    /// </summary>
    float timeout = 10;

    private float GetTimeout()
    {
        return timeout;
    }

    public event XmlLoadDelegate XmlLoadEvent;

    public void OnXmlLoadEvent(Dictionary<string, string> xmlParams)
    {
        if (XmlLoadEvent != null)
        {
            XmlLoadEvent(xmlParams);
        }
    }

    public event XmlLoadFailDelegate XmlLoadFailEvent;

    public void OnXmlLoadFailEvent(string xmlPath)
    {
        if (XmlLoadFailEvent != null)
        {
            XmlLoadFailEvent(xmlPath);
        }
    }

    /// <summary>
    /// Cleared by Init and replaced with a fresh dictionary on every read.
    /// </summary>
    private Dictionary<string, string> xmlParamsDict = null;

    /// <summary>
    /// シングルトンです
    /// </summary>
    public static XmlLoader instance;

    private bool timeoutFromPlist;


    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // The static instance is set only here, so it stays null until Init runs and points at
        // whichever loader called Init last.
        instance = this;
        xmlParamsDict = null;
    }

    /// <summary>
    /// コンフィグファイルのロード開始
    /// </summary>
    /// <param name="url">Config file url.</param>
    public void LoadXml(string url)
    {
        // Stopping by the same string name ends a download still in progress, so a stale success
        // or fail event from it cannot follow the new request.
        StopCoroutine("LoadXmlFromServer");
        StartCoroutine("LoadXmlFromServer", url);
    }

    /// <summary>
    /// Downloads the config from the url and reads it; an empty url, a download error or no answer
    /// within the timeout raises the fail event with the url.
    /// </summary>
    private IEnumerator LoadXmlFromServer(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            OnXmlLoadFailEvent(url);
            yield break;
        }

        // DateTime.Now is wall-clock time, so the timeout is not affected by Time.timeScale or by
        // pauses in frame time.
        DateTime startTime = DateTime.Now;
        using (WWW www = new WWW(url))
        {
            while (!www.isDone)
            {
                // For example, a download still unfinished after 10.2 seconds exceeds the
                // 10-second limit and fails on that frame.
                if ((DateTime.Now - startTime).TotalSeconds > GetTimeout())
                {
                    Debug.Log("Config download timed out: " + url);
                    OnXmlLoadFailEvent(url);
                    yield break;
                }
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Config download failed: " + url + " " + www.error);
                OnXmlLoadFailEvent(url);
                yield break;
            }

            ReadXmlFromFile(www.text, url);
        }
    }

    /// <summary>
    /// Cuts the url at its first '?'; for example, "a/b.xml?v=2" becomes "a/b.xml". A '?' at index
    /// 0 leaves the string unchanged.
    /// </summary>
    public static string DeleteUrlParameters(string url)
    {
        int queryStart = url.IndexOf('?');
        if(queryStart > 0)
        {
            return url.Substring(0, url.IndexOf('?'));
        }
        else
            return url;
    }

    private string GetConfigPath(string url)
    {
        return string.Empty;
    }

    /// <summary>
    /// Xmlファイルからのロードが終わったら実行
    /// XmlLoadedを発火
    /// </summary>
    /// <param name="xmlFileText">Xml file text.</param>
    private void ReadXmlFromFile(string xmlFileText, string xmlFileUrl)
    {
        // A parse failure returns with this new dictionary still empty and does not raise the
        // success event.
        xmlParamsDict = new Dictionary<string, string>();

        var xmlDocument = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while the document is
        // parsed.
        xmlDocument.XmlResolver = null;
        try
        {
            xmlDocument.LoadXml(xmlFileText);
        }
        catch (Exception ex)
        {
            Debug.Log("Exception during Read XML From file: " + ex.Message);
            OnXmlLoadFailEvent(xmlFileUrl);
            return;
        }

        XmlNode configXmlNode = null;
       
        //configタグのエレメント
        for (int i = 0; i != xmlDocument.ChildNodes.Count; i++)
        {
            if (xmlDocument.ChildNodes[i].Name.Equals("config"))
            {
                configXmlNode = xmlDocument.ChildNodes[i];
            }
        }

        // If no config element is found, the success event still fires with an empty dictionary.
        if (configXmlNode != null)
        {
            //子を1つずつ回す
            for (int i = 0; i != configXmlNode.ChildNodes.Count; i++)
            {
                var child = configXmlNode.ChildNodes[i];
                //辞書登録
                if (!xmlParamsDict.ContainsKey(child.Name.Trim()))
                {
                    xmlParamsDict.Add(child.Name.Trim(), child.InnerText.Trim() );
				}
            }
        }
        OnXmlLoadEvent(xmlParamsDict);
    }

    /// <summary>
    /// True OR False. Only.
    /// </summary>
    /// <param name="reader">Reader.</param>
    /// <returns><c>true</c>, if XM ode value was checked, <c>false</c> otherwise.</returns>
    private bool CheckXMLNodeValue(XmlReader reader)
    {
        // Advances the reader one node and compares its value exactly, so "True" or " true" logs a
        // warning and returns false.
        reader.Read();
        if (reader.Value == "true")
        {
            return true;
        }
        else if (reader.Value == "false")
        {
            return false;
        }
        else
        {
            Debug.LogWarning("Bad value in XML node. Value: " + reader.Value + " (should be true/false).");
            return false;
        }
    }
}
