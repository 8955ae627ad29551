/*
 * On-screen kana keyboard that edits up to 50 text pages and shows the current one with a blinking
 * cursor. keybordPush takes each key name: it edits the current page, changes page or toggles the
 * last kana, then redraws. sendButton joins the pages that were written with "@" and passes the
 * result to planetScript.send, blocking repeat presses. sendEvent and cancelButton slide both
 * panels away, then notify the planet and destroy writingGroup. editorCoroutine holds the blink
 * loop, so each redraw can restart it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class keybordScript : publicAction
{
    /// <summary>
    /// Pages stay null until a key writes to them, and sendButton skips null pages.
    /// </summary>
    private string[] writeEditor = new string[50];
    public GameObject writingGroup;
    public GameObject writeSpaceGroup;
    private Text writeSpace;

    private Text pageLabel;

    public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    private int editorNumber = 0;

    private Coroutine editorCoroutine;

    public bool sendButtonEnabled = true;

    private AudioSource se;
    
    void Start()
    {
        writeSpace = GameObject.FindWithTag("writeSpace").GetComponent<Text>();
        se = GameObject.FindWithTag("keybordSe").GetComponent<AudioSource>();
        // Shows the 1-based page number in the first Text under writeSpace's first child.
        pageLabel = writeSpace.transform.GetChild(0).GetComponentInChildren<Text>();

        editorCoroutine = StartCoroutine(editorLighting());
        pageLabel.text = (editorNumber + 1).ToString();

        // Calls with duration 0 set the starting spots (y 2700 and 1600). The 0.4 s calls then
        // move the panels to 2307 and 1952 along curve.
        moveTo(writeSpaceGroup, 0, 2700, 0);
        moveTo(gameObject, 0, 1600, 0);
        moveTo(writeSpaceGroup, 0, 2307, 0.4f, false, curve);
        moveTo(gameObject, 0, 1952, 0.4f, false, curve);

    }

    public void keybordPush(string key)
    {
        se.Play();

        switch (key)
        {
            case "enter":
                // Adding to a null page works, because C# concatenation treats null as empty, so
                // the page becomes "\n".
                writeEditor[editorNumber] += "\n";
                break;
            case "delete":
                if (writeEditor[editorNumber] == null)
                    break;

                int lastIndex = writeEditor[editorNumber].Length - 1;

                if (lastIndex < 0)
                    break;

                // A trailing "!" is removed together with the character before it, e.g. "ab!"
                // becomes "a".
                lastIndex = writeEditor[editorNumber].Substring(lastIndex, 1) == "!" ? lastIndex - 1 : lastIndex;


                writeEditor[editorNumber] = writeEditor[editorNumber].Substring(0, lastIndex);
                break;
            case "next":
                // Page moves are clamped: next stops at index 49 and back stops at 0.
                int next = editorNumber + 1;
                if (next < writeEditor.Length)
                    editorNumber = next;
                break;
            case "back":
                int back = editorNumber - 1;
                if (0 <= back)
                    editorNumber = back;
                break;
            case "tensho":
                if (writeEditor[editorNumber] == null)
                    break;

                // Only the last character is swapped for its tensho variant; an empty or null page
                // is left as it is.
                int length = writeEditor[editorNumber].Length;
                if (length > 0)
                {
                    string lastString = writeEditor[editorNumber].Substring(length - 1, 1);
                    string afterString = writeEditor[editorNumber].Substring(0, length - 1);

                    writeEditor[editorNumber] = afterString + tensho(lastString);
                }
                break;
            default:
                writeEditor[editorNumber] += key;
                break;
        }

        writeSpaceDisplay();
    }


    public void sendButton()
    {
        if (!sendButtonEnabled)
            return;

        se.Play();
        sendButtonEnabled = false;
        string send = string.Empty;
        bool isSend = false;

        // Pages written and then deleted back to "" are not null, so they still add an empty
        // segment. Pages 0 "a", 1 null and 2 "b" give "a@b@", trimmed to "a@b".
        foreach (string editor in writeEditor)
        {
            if (editor != null)
            {
                send += editor + "@";
                isSend = true;
            }
        }

        if (isSend)
        {
            send = send.Substring(0, send.Length - 1);
            GameObject.FindWithTag("planet").GetComponent<planetScript>().send(send);
        }
        else
        {
            // Nothing was written, so the button is enabled again for another try.
            sendButtonEnabled = true;
        }
    }
    public void sendEvent()
    {
        StartCoroutine(sendEventSetup());
    }

    private IEnumerator sendEventSetup()
    {
        moveTo(writeSpaceGroup, 0, 2700, 0.4f, false, curve);
        moveTo(gameObject, 0, 1600, 0.4f, false, curve);

        // Waits 0.1 s longer than the 0.4 s slide so the panels finish moving before writingGroup
        // is destroyed.
        yield return new WaitForSeconds(0.4f + 0.1f);

        GameObject.FindWithTag("planet").GetComponent<planetScript>().sendVoiceTransit();
        Destroy(writingGroup);
    }

    public void cancelButton()
    {
        se.Play();
        StartCoroutine(cancelButtonSetup());
    }

    private IEnumerator cancelButtonSetup()
    {
        moveTo(writeSpaceGroup, 0, 2700, 0.4f, false, curve);
        moveTo(gameObject, 0, 1600, 0.4f, false, curve);

        yield return new WaitForSeconds(0.4f + 0.1f);

        GameObject.FindWithTag("planet").GetComponent<planetScript>().sendCancel();
        GameObject.FindWithTag("planet").GetComponent<planetScript>().sendBack();
        Destroy(writingGroup);
    }


    private void writeSpaceDisplay()
    {
            // Draws the cursor at once, then restarts the blink loop so the cursor stays visible
            // for a full 0.7 s after each key.
            writeSpace.text = writeEditor[editorNumber] + "|";
            pageLabel.text = (editorNumber + 1).ToString();

            StopCoroutine(editorCoroutine);
            editorCoroutine = StartCoroutine(editorLighting());
    }

    private IEnumerator editorLighting()
    {
        bool cursorShown = true;
        string cursor;

        // Loops until StopCoroutine, switching between "|" and a space every 0.7 s.
        while (true) {
            cursor = cursorShown ? "|" : " ";

            writeSpace.text = writeEditor[editorNumber] + cursor;
            cursorShown = !cursorShown;

            yield return new WaitForSeconds(0.7f);
        }
    }

    public void error()
    {
    }

    /// <summary>
    /// Cycles the last kana between plain, small, voiced and semi-voiced forms: か and が swap, は
    /// goes to ば, ぱ and back to は, and つ goes to っ, づ and back to つ. Any other character comes back
    /// unchanged.
    /// </summary>
    private string tensho(string before)
    {
        switch (before)
        {
            case "あ":
                return "ぁ";
            case "い":
                return "ぃ";
            case "う":
                return "ぅ";
            case "え":
                return "ぇ";
            case "お":
                return "ぉ";
            case "ぁ":
                return "あ";
            case "ぃ":
                return "い";
            case "ぅ":
                return "う";
            case "ぇ":
                return "え";
            case "ぉ":
                return "お";

            case "か":
                return "が";
            case "き":
                return "ぎ";
            case "く":
                return "ぐ";
            case "け":
                return "げ";
            case "こ":
                return "ご";
            case "が":
                return "か";
            case "ぎ":
                return "き";
            case "ぐ":
                return "く";
            case "げ":
                return "け";
            case "ご":
                return "こ";

            case "さ":
                return "ざ";
            case "し":
                return "じ";
            case "す":
                return "ず";
            case "せ":
                return "ぜ";
            case "そ":
                return "ぞ";
            case "ざ":
                return "さ";
            case "じ":
                return "し";
            case "ず":
                return "す";
            case "ぜ":
                return "せ";
            case "ぞ":
                return "そ";

            case "た":
                return "だ";
            case "ち":
                return "ぢ";
            case "つ":
                return "っ";
            case "て":
                return "で";
            case "と":
                return "ど";
            case "だ":
                return "た";
            case "ぢ":
                return "ち";
            case "づ":
                return "つ";
            case "で":
                return "て";
            case "ど":
                return "と";
            case "っ":
                return "づ";

            case "は":
                return "ば";
            case "ひ":
                return "び";
            case "ふ":
                return "ぶ";
            case "へ":
                return "べ";
            case "ほ":
                return "ぼ";
            case "ば":
                return "ぱ";
            case "び":
                return "ぴ";
            case "ぶ":
                return "ぷ";
            case "べ":
                return "ぺ";
            case "ぼ":
                return "ぽ";
            case "ぱ":
                return "は";
            case "ぴ":
                return "ひ";
            case "ぷ":
                return "ふ";
            case "ぺ":
                return "へ";
            case "ぽ":
                return "ほ";

            case "や":
                return "ゃ";
            case "ゆ":
                return "ゅ";
            case "よ":
                return "ょ";
            case "ゃ":
                return "や";
            case "ゅ":
                return "ゆ";
            case "ょ":
                return "よ";

        }

        return before;
    }

}
