/*
 * Shows one enlarged card at a time from an array of card definitions, with scrolling left and
 * right between neighbours. ZoomCards or ChangeZoomedCards store the array and index, spawn the
 * centre card at an offset and tween it to this object's position. ScrollLeft and ScrollRight
 * tween the old card off to one side, where it is destroyed, bring a new one in from the other
 * side, and raise OnSelectionChanged. UnzoomCard, also run by a click on this object's collider,
 * tears everything down unless frozen is set.
 */
using com.belvaro;
using Holoville.HOTween;
using UnityEngine;

public class ZoomCardScript2 : MonoBehaviour
{
    public float tweenTime = 0.2f;
    public GameObject zoomPlane;
    public GameObject cardPrefab;

    public bool frozen;


    public Vector3 leftPos;
    public Vector3 rightPos;
    public Vector3 startPos;
    /// <summary>
    /// Receives the new selected index after each scroll.
    /// </summary>
    public delegate void onSelectionChanged(int id);
    public event onSelectionChanged OnSelectionChanged;

    /// <summary>
    /// IsZoomed tests this reference.
    /// </summary>
    private GameObject mCenterCard;
    private GameCardDef[] mDefs;
    private int mSelIdx;

    public Vector3 baseRotation;

    public GameCardDef SelectedCardDefinition
    {
        get
        {
            return mDefs[mSelIdx];
        }
    }

    public int SelectedID
    {
        get
        {
            return mSelIdx;
        }
    }

    public GameObject rightScroller;
    public GameObject leftScroller;

    // Use this for initialization
    void Start ()
    {
        leftScroller.SetActive(false);
        rightScroller.SetActive(false);
    }

    private GameObject createCard(GameCardDef def, Vector3 pos)
    {

        Quaternion thisRot = transform.rotation;
        // Landscape cards get the extra baseRotation on top of this object's rotation.
        if (def.IsLandscape )
        {
            thisRot = thisRot * Quaternion.Euler(baseRotation);
        }
        var card = Instantiate(cardPrefab, pos, thisRot );
        // The high-resolution texture is loaded from the "hires" bundle by the definition's name.
        Texture2D tex = BundleManager.Instance.LoadAsset<Texture2D>("hires", def.name);
        card.GetComponent<Renderer>().materials[0].mainTexture = tex;
        card.transform.parent = this.transform;
        return card;
    }

    void UpdateScrollers()
    {
        leftScroller.SetActive(mSelIdx > 0);
        rightScroller.SetActive (mSelIdx < mDefs.Length - 1);
    }

    /// <summary>
    /// If sel is not in defs, the first card is zoomed.
    /// </summary>
    public void ZoomCards(GameCardDef[] defs, GameCardDef sel)
    {
        // find the index.
        for (int i = 0; i < defs.Length; ++i)
        {
            if (defs[i] == sel)
            {
                ZoomCards(defs, i);
                return;
            }
        }
        ZoomCards(defs, 0);
    }

    public void ZoomCards(GameCardDef[] defs, int idx)
    {
        // A view that is already zoomed is left unchanged; ChangeZoomedCards is the way to replace
        // it.
        if (IsZoomed)
            return;
        mDefs = defs;
        mSelIdx = idx;
        mCenterCard = createCard(mDefs[mSelIdx], transform.position + startPos);
        tween(mCenterCard.transform, Vector3.zero, false);
        UpdateScrollers();

        if (zoomPlane != null)
        {
            zoomPlane.SetActive(true);
        }
        if (UseCollider)
        {
            this.GetComponent<Collider>().enabled = true;
        }
    }

    public void ChangeZoomedCards(GameCardDef[] defs, int idx)
    {
        if (mCenterCard != null)
        {
            // DestroyImmediate removes the old card at once rather than at the end of the frame.
            DestroyImmediate(mCenterCard);
        }
        mDefs = defs;
        mSelIdx = idx;

        // An empty array leaves no card shown and, with index 0, both scrollers hidden, since 0 >
        // 0 and 0 < -1 are both false.
        if (defs.Length == 0)
        {
            UpdateScrollers();
            return;
        }

        mCenterCard = createCard(mDefs[mSelIdx], transform.position + startPos);
        tween(mCenterCard.transform, Vector3.zero, false);
        UpdateScrollers();

        if (zoomPlane != null)
        {
            zoomPlane.SetActive(true);
        }
        if (UseCollider)
        {
            this.GetComponent<Collider>().enabled = true;
        }
    }

    void tween(Transform t, Vector3 delta, bool destroyOnComplete)
    {
        // The target is this object's position plus delta, so Vector3.zero means the centre slot.
        TweenParms p = new TweenParms().Prop("position", transform.position + delta);
        if (destroyOnComplete)
        {
            p.OnComplete(() => Destroy(t.gameObject));
        }
        // The tween is started on the next frame through a coroutine.
        StartCoroutine(AppUtils.OnNextFrame(() => HOTween.To(t, tweenTime, p)));
    }

    public void ScrollLeft()
    {
        if (mSelIdx <= 0)
            return;
        // The outgoing card slides right and is destroyed when its tween completes, while the new
        // card enters from the left.
        tween(mCenterCard.transform,  rightPos, true );
        --mSelIdx;
        mCenterCard = createCard(mDefs[mSelIdx], transform.position + leftPos);
        tween(mCenterCard.transform, Vector3.zero, false);
        if (OnSelectionChanged != null)
            OnSelectionChanged(mSelIdx);
        UpdateScrollers();

    }

    public void ScrollRight()
    {
        if (mSelIdx >= mDefs.Length - 1)
            return;
        tween(mCenterCard.transform, leftPos, true);
        ++mSelIdx;
        mCenterCard = createCard(mDefs[mSelIdx], transform.position + rightPos);
        tween(mCenterCard.transform, Vector3.zero, false);
        if (OnSelectionChanged != null)
            OnSelectionChanged(mSelIdx);
        UpdateScrollers();
    }

    public void UnzoomCard()
    {
        if (frozen)
            return;

        QualeniaLogger.Log("Hiding Zoom Card");
        Destroy(mCenterCard);
        mCenterCard = null;
        mDefs = null;
        if (zoomPlane != null)
        {
            zoomPlane.SetActive(false);
        }
        GetComponent<Collider>().enabled = false; // Our sensitive spot blocks anything behind us.
        leftScroller.SetActive(false);
        rightScroller.SetActive(false);
    }

    public bool IsZoomed
    {
        get
        {
            return mCenterCard != null;
        }
    }

    /// <summary>
    /// Unity calls this on a click over this object's collider, so with UseCollider set, a click on
    /// the zoom area unzooms.
    /// </summary>
    public void OnMouseDown()
    {
        UnzoomCard();
    }
    /// <summary>
    /// When true, zooming enables this object's collider so clicks reach OnMouseDown.
    /// </summary>
    public bool UseCollider;
}
