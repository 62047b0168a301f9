/*
 * Shows campaign chapters a page of rows at a time. A locked chapter leads to a purchase screen
 * and an unlocked one to its mission intro. Start builds the chapter list, leaving out chapters
 * whose package is unavailable. Each chapter is locked unless it needs no package or its package
 * has been purchased. The scroll position is kept in player preferences, so the list reopens on
 * the same page.
 */
using com.belvaro;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CampaignChapter
{
	public string name;
	public string text;
	public bool isLocked;
	public PackageNames package;
}

public class SelectChapterScreenUI : ScreenHelper
{
	private List<CampaignChapter> campaignChapters = new List<CampaignChapter>();
	public  ChapterManager[]      rows;
	public  GameObject            prevBtn;
	public  GameObject            nextBtn;
	public  TextMeshProUGUI       syncButtonLabel;

	private int mScrollIdx;

	public void Start()
	{
		base.Start();
		// The button label depends on a stored flag: "Sync" once it is 1, otherwise "Save".
		if ( PlayerPrefs.GetInt( "campaign_synced", 0 ) == 1 )
			syncButtonLabel.text = "Sync";
		else
			syncButtonLabel.text = "Save";
		// The saved index is restored before the list is built and used as it is; RefreshButtons
		// applies it to the rows.
		mScrollIdx = PlayerPrefs.GetInt( "campaign_scrollidx", 0 );
		AddNewChapter( "chapterone", "Chapter One:\nFirst Command", PackageNames.None );
		AddNewChapter( "chaptertwo", "Chapter Two:\nRise to Power", PackageNames.MainPackage );
		AddNewChapter( "chapterthree", "Chapter Three:\nBetrayed", PackageNames.GambitsExpansion );
		AddNewChapter( "chapterfour", "Chapter Four:\nFinal Gambit", PackageNames.GambitsExpansion );
		AddNewChapter( "chapterfive", "Chapter Five:\nSupernova", PackageNames.CrisisBasesAndShips );
		AddNewChapter( "chaptersix", "Chapter Six:\nAsset Control", PackageNames.CrisisEvents );
		AddNewChapter( "chapterseven", "Chapter Seven:\nRedemption", PackageNames.CrisisHeroes );
		AddNewChapter( "chaptereight", "Chapter Eight:\nFor the Empire!", PackageNames.CrisisFleets );
		AddNewChapter( "chapternine", "Chapter Nine:\nBeyond the Nebula", PackageNames.ColonyWars );
		AddNewChapter( "chapterten", "Chapter Ten:\nColony Wars", PackageNames.ColonyWars );
		AddNewChapter( "chaptereleven", "Chapter Eleven:\nCosmic Gambit", PackageNames.CosmicExpansion );
		AddNewChapter( "chaptertwelve", "Chapter Twelve:\nStrange Alliances", PackageNames.CosmicExpansion );
		AddNewChapter( "chapterthirteen", "Chapter Thirteen:\nCoalition Victory", PackageNames.UnitedCommand );
		AddNewChapter( "chapterfourteen", "Chapter Fourteen:\nA Time For Heroes", PackageNames.UnitedHeroes );
		AddNewChapter( "chapterfifteen", "Chapter Fifteen:\nCommand Execution", PackageNames.UnitedAssault );
		RefreshButtons();
	}

	public void LoadChapter( CampaignChapter chapter )
	{
		if ( chapter.isLocked )
		{
			// For a locked chapter with a package, the expansion store screen is given that
			// package before it opens.
			if ( chapter.package == PackageNames.None )
				LoadMenu( "BuyMainPackageScreen" );
			else
			{
				BuyExpansionScript.InitPackage = chapter.package;
				LoadMenu( "BuyExpansionScreen" );
			}
			return;
		}
		MissionIntroScreenUI.ChapterName = chapter.name;
		LoadMenu( "MissionIntroScreenUI" );
	}

	public void ScrollNext()
	{
		SoundEffectsController.Instance.PlayEffect( SoundEffectName.Click );
		// Moves one page of four chapters; RefreshButtons then recomputes which scroll buttons are
		// shown.
		mScrollIdx += 4;
		RefreshButtons();
	}

	public void ScrollPrev()
	{
		SoundEffectsController.Instance.PlayEffect( SoundEffectName.Click );
		mScrollIdx -= 4;
		RefreshButtons();
	}

	private void RefreshButtons()
	{
		for ( int i = 0; i < rows.Length; ++i )
		{
			// Rows past the end of the list get a null chapter: with 15 chapters listed, 4 rows
			// and index 12, indices 12 to 14 fill three rows and the fourth (index 15) gets null.
			int idx = i + mScrollIdx;
			rows[i].Chapter = idx >= campaignChapters.Count ? null : campaignChapters[idx];
		}
		PlayerPrefs.SetInt( "campaign_scrollidx", mScrollIdx );
		// Next shows only while chapters remain beyond the visible rows: index 8 with 4 rows and
		// 15 chapters gives 12 < 15, so it shows.
		nextBtn.SetActive( mScrollIdx + rows.Length < campaignChapters.Count );
		prevBtn.SetActive( mScrollIdx > 0 );
	}

	private void AddNewChapter( string name, string text, PackageNames package )
	{
		// Chapters whose package is unavailable are left out entirely, so the list and its scroll
		// range shrink to match.
		if ( !StarRealmsPackageAvailability.IsAvailable[package] )
			return;
		CampaignChapter c = new CampaignChapter();
		c.name = name;
		c.text = text;
		c.package = package;
		if ( package == PackageNames.None )
			c.isLocked = false;
		else
			c.isLocked = !Registration.Instance.IsPurchase( package );
		campaignChapters.Add( c );
	}
}
