// Job 31's atlas (AtlasPage2, from the team page) and the skill preview's change-hero gallery (HUDSkillDemo), which
// show the same contents (AtlasPanelContents, atlastypeitem, AtlasItem), each from where its user starts.
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public class AtlasJobsTests : CardSteps
{
	public AtlasJobsTests(CardWorld fixture) : base(fixture)
	{
	}

	static string Counted()
	{
		return GameObject.Find("AtlasPanelContents/ShowNumber").GetComponent<UILabel>().text;
	}

	// The heroes 2001-2010 (Collection rows 200114 ... 201014): owned and unowned counted on the "all" tab, the other
	// tabs a camp each, and a tap on a tile opens that hero's details.
	[Fact]
	public void TheAtlasCountsTheHeroesFoundAndOpensAHerosDetails()
	{
		Give(200101);
		int found = Self.CardAlbum.Values.Select(c => c.InfoID / 100 * 100).Where(b => b >= 200100 && b <= 201000).Distinct().Count();
		Assert.InRange(found, 1, 9);
		AtMainPage();
		World.Click("OnContingentPage");
		Assert.True(World.RunUntil(() => World.TopPage is ContingentPage && !Self.IsClickBtn), "the team page did not show");
		World.Click("AtlasBtn");
		Assert.True(World.RunUntil(() => World.TopPage is AtlasPage2 && GameObject.Find("AtlasPanelContents/ShowNumber") != null), "the atlas did not show");
		// the first tab lists the heroes flagged new: none
		Assert.Equal("Heroes found: 0/0", Counted());
		// the title bar's second tab: all, in one block of the series
		GameObject.Find("AtlasPanel/Ani_Top/AllBtns").transform.GetChild(1).SendMessage("OnClick");
		Assert.True(World.RunUntil(() => Counted() == "Heroes found: " + found + "/10"), "the heroes were not counted: " + Counted());
		Assert.True(World.RunUntil(() => GameObject.Find("ScrollViewPanel/atlastypeitem(Clone)/Title").GetComponent<UILabel>().text == "Heroes"), "the series has no title");
		// the contents' attack tab: the heroes of camp 1 (2001, 2004, 2007, 2010)
		World.Click("AttackTab");
		Assert.True(World.RunUntil(() => Counted().EndsWith("/4")), "the attack heroes were not listed: " + Counted());
		// an owned hero's tile hides the fragments' bar; a tap on an unowned one opens its details
		AtlasItem[] tiles = Object.FindObjectsOfType<AtlasItem>();
		Assert.False(tiles.First(t => t.CardBtn.GetComponent<CardButton>().ButtonCard.InfoID == 200114).ScrapEXP.gameObject.activeSelf);
		AtlasItem unowned = tiles.First(t => !Self.CardAlbum.Values.Any(c => c.InfoID / 100 == t.CardBtn.GetComponent<CardButton>().ButtonCard.InfoID / 100));
		string name = unowned.CardBtn.GetComponent<CardButton>().ButtonCard.Info.Name;
		unowned.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is UICardInfoPage && GameObject.Find("CardInfoPageGeneral_1(Clone)") != null), "the details did not show");
		Assert.Equal(name, GameObject.Find("InfoWindow/Name").GetComponent<UILabel>().text);
		// back to the atlas on the same tab, and out of it to the team page
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("CardInfoPageGeneral_1(Clone)/BackBtn");
		Assert.True(World.RunUntil(() => World.TopPage is AtlasPage2 && GameObject.Find("AtlasPanel/Ani_Top/LeftBtn") != null && Counted().EndsWith("/4")), "the atlas did not come back");
		// another tab opens its list at its own top, not where the tab before was left (the attack tab's 0.002)
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("SpeedTab");
		World.RunFor(1f);
		Assert.Equal(0.02f, GameObject.Find("AtlasPanelContents/ScrollBar").GetComponent<UIScrollBar>().value);
		GameObject.Find("AtlasPanel/Ani_Top/AllBtns").transform.GetChild(0).SendMessage("OnClick");
		World.RunFor(1f);
		Assert.Equal(0f, GameObject.Find("AtlasPanelContents/ScrollBar").GetComponent<UIScrollBar>().value);
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("AtlasPanel/Ani_Top/LeftBtn");
		Assert.True(World.RunUntil(() => World.TopPage is ContingentPage), "the team page did not come back");
	}
}

public class SkillPreviewAtlasJobsTests
{
	// The skill preview (the demo screen's CSD, hero 117113): its bar's change-hero button opens the gallery of the
	// Collection's heroes; a hero picked and confirmed takes the preview hero's place.
	[Fact]
	public void AHeroChosenInTheSkillPreviewsGalleryTakesThePreviewHerosPlace()
	{
		using (GameWorld w = GameWorld.Start())
		try
		{
			w.Click("Dev(Clone)/DevBtn");
			w.Click("DemoScreen(Clone)/CSD");
			Assert.True(w.RunUntil(() => Application.loadedLevelName == "FightingPage" && TELRIRELFightingState.Instance != null
				&& TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing && GameObject.Find("HUD_SkillDemo/ChangeCharacterBtn") != null, 60f), "the skill preview did not start");
			Assert.Equal(117113, TELRIRELMainController.Instance.BattleData.Characters[0].InfoID);
			w.Click("HUD_SkillDemo/ChangeCharacterBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("AtlasPanelContents/ShowNumber") != null), "the gallery did not show");
			// no player signed in: none of the ten heroes found
			Assert.Equal("Heroes found: 0/10", GameObject.Find("AtlasPanelContents/ShowNumber").GetComponent<UILabel>().text);
			UIButton ok = GameObject.Find("AtlasOkBtn").GetComponent<UIButton>();
			Assert.False(ok.isEnabled);
			Object.FindObjectsOfType<AtlasItem>().First(t => t.CardBtn.GetComponent<CardButton>().ButtonCard.InfoID == 200414).SendMessage("OnClick");
			Assert.True(ok.isEnabled);
			w.Click("AtlasOkBtn");
			Assert.True(w.RunUntil(() => TELRIRELMainController.Instance.BattleData.Characters[0].InfoID == 200414
				&& TELRIRELMainController.Instance.MainPC != null && TELRIRELMainController.Instance.MainPC.name == "model_2004"), "the hero was not changed");
			Assert.Equal(200414, CharacterSkillDemo.instance.defaultCard.InfoID);
			Assert.Null(GameObject.Find("AtlasPanel"));
		}
		finally
		{
			GameSettings.IsDemoMode = false;
			CharacterSkillDemo.instance.ResetValue();
		}
	}
}
