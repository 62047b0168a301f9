/*
 * Stores the chosen chapter name statically, then opens the mission intro.
 */
using UnityEngine;

public class SelectChapterScreen : StartMenuScreen
{
    public void LoadChapter(string chapter)
    {
        MissionIntroScreen2.ChapterName = chapter;
        LoadMenu("MissionIntroScreen");
    }
}
