/*
 * Hints are fetched by index or at random, and both go through GetModeHints, which loads and
 * caches a mode's file the first time it is asked for. An out-of-range index or an empty list
 * returns Hint.ErrorHint instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loading-screen hints of each game mode, read from the text resource "Hints/&lt;GameMode&gt;", one
/// hint a line. Each mode's file is read once.
/// </summary>
public class HintsDataManager
{
    public static readonly string hintsResourceFolder = "Hints";

    private Dictionary<GameMode, string[]> hints = new Dictionary<GameMode, string[]>();

    public Hint GetHint(GameMode gameMode, int index)
    {
        string[] modeHints = GetModeHints(gameMode);

        if (index < 0 || index >= modeHints.Length)
        {
            return Hint.ErrorHint;
        }

        return new Hint(index, modeHints[index]);
    }

    public Hint GetRandomHint(GameMode gameMode)
    {
        string[] modeHints = GetModeHints(gameMode);

        if (modeHints.Length == 0)
        {
            return Hint.ErrorHint;
        }

        return GetHint(gameMode, UnityEngine.Random.Range(0, modeHints.Length));
    }

    private string[] GetModeHints(GameMode gameMode)
    {
        string[] modeHints;

        if (!hints.TryGetValue(gameMode, out modeHints))
        {
            TextAsset asset = Resources.Load(hintsResourceFolder + "/" + gameMode.ToString()) as TextAsset;

            if (asset != null)
            {
                // Splitting on both CRLF and LF handles either line ending, and blank lines are
                // dropped, so "a\n\nb" gives two hints.
                modeHints = asset.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                // A missing resource caches an empty list, so later requests for that mode return
                // Hint.ErrorHint without trying to load the file again.
                modeHints = new string[0];
            }

            hints[gameMode] = modeHints;
        }

        return modeHints;
    }
}
