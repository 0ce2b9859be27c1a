/*
 * Sends data to a web server with WWW and WWWForm inside coroutines started on one scene instance
 * registered in Awake. SaveOnServer posts a text field under a time-prefixed file name and only
 * logs the result. UploadData posts a form built by the caller, and UploadFile reads a local file
 * and posts it as binary; both report the response text through DataUploaded or the error through
 * FailedWhenConnectingWithServer.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = System.Object;

namespace CyroRex
{
    public class ServerConnect : MonoBehaviour
    {
        public static string URL = "http://test.uploads.example/FileUpload.php";
        static string settingsData;
        static string settingsDataTrailer;

        /// <summary>
        /// Coroutines need a MonoBehaviour, so the static methods run theirs on the last instance
        /// that woke.
        /// </summary>
        private static ServerConnect instance;

        public static event Action<string> DataUploaded;
        public static event Action<string> FailedWhenConnectingWithServer;
        void Awake()
        {
            instance = this;
        }



        /// <summary>
        /// Unlike UploadFile, there is no instance check, so an instance must have awoken first.
        /// </summary>
        public static void SaveOnServer(string data, string fileName)
        {
            instance.StartCoroutine(UploadDataToWWW(data, fileName));
        }

        static IEnumerator UploadDataToWWW(string data, string fileName)
        {
            WWWForm form = new WWWForm();
            Debug.LogWarning(DateTime.Now.TimeOfDay.ToString() + fileName);
            // Prefixing the current time of day gives the stored name a per-upload prefix.
            form.AddField("fileName", DateTime.Now.TimeOfDay.ToString() + fileName);
            form.AddField("data", data);

            WWW request = new WWW(URL, form);
            // Yielding the WWW suspends the coroutine until the request finishes or fails.
            yield return request;

            if (request.error != null)
            {
                print("Error submitting XML: " + request.error);
            }
            else
            {
                print("data was successfully posted!" + request.text);
            }
        }

        public static void UploadData(WWWForm _form, string _url)
        {
            instance.StartCoroutine(UploadDataCoroutine(_form, _url));
        }
        static IEnumerator UploadDataCoroutine(WWWForm _form, string _url)
        {
            WWW request = new WWW(_url, _form);
            yield return request;

            if (request.error != null)
            {
                Debug.Log("Error submitting XML: " + request.error);
                OnConnectionFailed(request.error);
            }
            else
            {
                Debug.Log("data was successfully posted! " + request.text);
                OnDataUploaded(request.text);
            }
        }

        public static void UploadFile(string filePath, string fileName, string fileExtension, string _mimeType)
        {
            if (instance != null)
            {
                instance.StartCoroutine(SendFile(filePath, fileName, fileExtension, _mimeType));
            }

        }

        static IEnumerator SendFile(string filePath, string fileName, string fileExtension, string _mimeType)
        {
            filePath = filePath.Replace(@"\", @"/");

            WWW localFile = new WWW(("file://" + filePath + fileName + fileExtension));

            yield return localFile;
            Debug.LogWarning(filePath + fileName + fileExtension);

            // let's send
            WWWForm postForm = new WWWForm();

            postForm.AddField("action", "level upload");
            // The file is posted under a name prefixed with the current date and time, using the
            // caller's MIME type.
            postForm.AddBinaryData("file", localFile.bytes, DateTime.Now+"_"+fileName + fileExtension, _mimeType);

            // send the text and the file
            WWW upload = new WWW(URL, postForm);
            yield return upload;

            if (upload.error == null)
            {
                Debug.Log(upload.text);
                OnDataUploaded(upload.text);
            }
            else
            {
                Debug.Log("Error during upload: " + upload.error);
                OnConnectionFailed(upload.error);
            }
        }

        /// <summary>
        /// Either event is null when it has no subscribers, hence the checks before invoking.
        /// </summary>
        static void OnDataUploaded(string responseText)
        {
            if(DataUploaded != null)
            {
                DataUploaded(responseText);
            }
        }

        static void OnConnectionFailed(string error)
        {
            if(FailedWhenConnectingWithServer != null)
            {
                FailedWhenConnectingWithServer(error);
            }
        }
    }
}
