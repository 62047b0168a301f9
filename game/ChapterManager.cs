using TMPro;
using UnityEngine;

/// <summary>
/// One row of the chapter list: it shows its chapter's text and lock, or hides for none, and hands
/// its chapter to the screen when clicked.
/// </summary>
public class ChapterManager : MonoBehaviour
{
    public TextMeshProUGUI label;
    public GameObject lockIcon;
    public SelectChapterScreenUI screen;

    CampaignChapter mChapter;

    public CampaignChapter Chapter
    {
        get { return mChapter; }
        set
        {
            mChapter = value;
            gameObject.SetActive(value != null);
            if (value != null)
            {
                label.text = value.text;
                lockIcon.SetActive(value.isLocked);
            }
        }
    }

    public void OnClick()
    {
        screen.LoadChapter(mChapter);
    }
}
