/*
 * Plays a synopsis as a sequence of speaker and dialogue lines. The JSON resource synopsis_test is
 * loaded once into dataList, the lines with the requested synopsisID are queued, and each line is
 * typed out one character per frame. A click while typing completes the current line, and a click
 * after that advances to the next. When the queue is empty the callback runs and the object
 * deactivates; speaker and dialogue fields are keys resolved through MNSpecData text lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;

[Serializable]
public class SynopsisData
{
    public int idx = 0;
    public int synopsisID = 0;
    public string speaker;
    public string dialogue;
}

[Serializable]
public class SynopsisObjectData
{
    public SynopsisData[] synopsis_info;
}

public class DialogueManager : FullScreen
{
    callback compeleteEnd;

    public List<SynopsisData> dataList = new List<SynopsisData>();
    private List<SynopsisData> _getdata = new List<SynopsisData>();

    public Text txtName;
    public Text txtSentnece;
    public GameObject _goNext;
    public Text txtNext;

    /// <summary>
    /// Set by init only when empty, so the first manager to call init keeps the slot.
    /// </summary>
    public static DialogueManager instance;

    public void init()
    {
        if (instance == null)
            instance = this;
    }

    public void Get_Synario_data(int synopsisId, callback called, float count = 0)
    {
        _goNext.SetActive(false);
        LoadJsonSinario();
        SearchData(synopsisId, called,count);
    }
    public void check()
    {
        Debug.Log("aaaaaaaaaaaaaaaaaa");
    }

    public void LoadJsonSinario()
    {
        // Loads only once; later calls reuse dataList until it is cleared.
        if (dataList.Count == 0)
        {
            TextAsset text = Resources.Load<TextAsset>("synopsis_test");
            SynopsisObjectData objdata = JsonUtility.FromJson<SynopsisObjectData>(text.ToString());
            foreach (SynopsisData s in objdata.synopsis_info)
            {
                dataList.Add(s);
            }
        }
    }

    public void SearchData(int num, callback next, float count = 0)
    {
        // The queue keeps the order of the resource file; idx is not used for sorting.
        _getdata.Clear();
        for (var i = 0; i < dataList.Count; i++)
        {
            if (num == dataList[i].synopsisID)
            {
                _getdata.Add(dataList[i]);
            }
        }

        DisplayNextSentance(next, count);
    }

    /// <summary>
    /// Takes the front of the queue; StopAllCoroutines ends the typing or click wait of the
    /// previous line, so two lines never type at once.
    /// </summary>
    public void DisplayNextSentance(callback called, float count = 0)
    {
        if (_getdata.Count != 0)
        {
            txtName.text = MNSpecData.instance.GetText(_getdata[0].speaker);
            StopAllCoroutines();
            StartCoroutine(TypeSentance(MNSpecData.instance.GetText(_getdata[0].dialogue), called, count));
            _getdata.RemoveAt(0);
            return;
        }

        // An empty queue means the synopsis is finished, so the callback runs once before the
        // object hides.
        if (called != null)
        {
            compeleteEnd = called;
            compeleteEnd();
        }
        gameObject.SetActive(false);
        return;
    }

    /// <summary>
    /// Skips one frame first so the click that completed the line is not also read as the advance
    /// click.
    /// </summary>
    IEnumerator call(callback called)
    {
        yield return null;
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                DisplayNextSentance(called);
                break;
            }
            yield return null;
        }
    }

    IEnumerator TypeSentance(string sentnece, callback called, float count = 0)
    {
        txtSentnece.text = "";
        yield return new WaitForEndOfFrame();
        foreach (char letter in sentnece.ToCharArray())
        {
            // 그만 보겠다.
            if (Input.GetMouseButtonDown(0))
            {
                _goNext.SetActive(true);
                txtSentnece.text = sentnece;
                // The next click calls DisplayNextSentance, which either stops all coroutines or
                // deactivates the object, so this loop does not resume to append the remaining
                // letters.
                yield return StartCoroutine(call(called));
            }
            txtSentnece.text += letter;
            yield return null;
        }

        _goNext.SetActive(true);
        StartCoroutine(call(called));
    }

}
