/*
 * Loads every song's lyric lines from one XML TextAsset in Resources through XmlSerializer. It
 * groups them by SongOrigin into _allSongsDictionary and sorts each list by StartMilli. Start runs
 * LoadSong and then SortSongs, so GetSong returns data only after this object's Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class LineObject
{
    public string SongOrigin;
    public string TextLine;
    public long StartMilli;
    public long StopMilli;
}

[System.Xml.Serialization.XmlRootAttribute("Song")]
public class SongXML
{
    [System.Xml.Serialization.XmlArrayAttribute("LineObjectArray")]
    [System.Xml.Serialization.XmlArrayItemAttribute("LineObject")]
    public List<LineObject> LineObjectArray = new List<LineObject>();
}

public class KaraokerLoader : MonoBehaviour
{
    #region SINGLETON

    private static KaraokerLoader instance = null;

    public static KaraokerLoader Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion


    public SongXML LoadedSongXML;

    [SerializeField]
    string xmlFileName;


    public Dictionary<string, List<LineObject>> _allSongsDictionary = new Dictionary<string, List<LineObject>>();

    List<string> parsedSongName = new List<string>();

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;


    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown name; an empty list returns null.
    /// </summary>
    public List<LineObject> GetSong(string pSongName)
    {
        List<LineObject> thisSong = _allSongsDictionary[pSongName];

        if (thisSong.Count != 0)
        { return thisSong; }
        else return null;

    }

    /// <summary>
    /// xmlFileName is a Resources path given without an extension; a missing asset logs a warning
    /// and returns null.
    /// </summary>
    public SongXML LoadSong()
    {

        TextAsset xmlTxt = (TextAsset)Resources.Load(xmlFileName, typeof(TextAsset));

        if (xmlTxt != null)
        {
            var m_xmlS = new System.Xml.Serialization.XmlSerializer(typeof(SongXML));
            using (System.IO.StringReader reader = new System.IO.StringReader(xmlTxt.text))
            {
                return m_xmlS.Deserialize(reader) as SongXML;
            }

        }
        else
        {
            Debug.LogWarning(" PROBLEM  XML file named ( " + xmlFileName + " ) hasnt been found ");
            return null;
        }
    }



    /// <summary>
    /// Each call takes the first SongOrigin not yet in parsedSongName, collects all of that song's
    /// lines into a new list, adds the list to the dictionary and calls itself again. Once every
    /// origin is handled, currentSongName stays empty and the recursion ends by sorting the lists,
    /// so three songs take four calls.
    /// </summary>
    public void SortSongs()
    {

        string currentSongName = string.Empty;

        List<LineObject> bSongSortedList = new List<LineObject>();
        for (int i = 0; i < LoadedSongXML.LineObjectArray.Count; i++)
        {
            if (!parsedSongName.Contains(LoadedSongXML.LineObjectArray[i].SongOrigin))
            {
                currentSongName = LoadedSongXML.LineObjectArray[i].SongOrigin;
                parsedSongName.Add(currentSongName);
                break;
            }

        }
        for (int i = 0; i < LoadedSongXML.LineObjectArray.Count; i++)
        {
            if (LoadedSongXML.LineObjectArray[i].SongOrigin == currentSongName)
            {
                bSongSortedList.Add(LoadedSongXML.LineObjectArray[i]);
            }
        }


        if (currentSongName == string.Empty)
        {
            SortLineObjects();
        }
        else
        {
           
            _allSongsDictionary.Add(currentSongName, bSongSortedList);
            SortSongs();
        }

    }

    public void SortLineObjects()
    {

        foreach (KeyValuePair<string, List<LineObject>> pair in _allSongsDictionary)
        {
            pair.Value.Sort(ComparePlayTime);
        }

    }

    /// <summary>
    /// Orders lines by ascending StartMilli, e.g. comparing 2000 with 500 returns 1.
    /// </summary>
    int ComparePlayTime(LineObject pA, LineObject pB)
    {
        if (pA.StartMilli > pB.StartMilli)
        {
            return 1;
        }
        if (pA.StartMilli < pB.StartMilli)
        {
            return -1;
        }
        return 0;
    }

    void Start()
    {
        LoadedSongXML = LoadSong();
        SortSongs();
        
    }



}
