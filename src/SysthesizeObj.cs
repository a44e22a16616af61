/*
 * Shows a synthesis recipe: the result card under mainPos, each non-empty material slot as a card
 * in cardGrid with its required amount, and the cost in the money label. ShowLegendData fills the
 * same grid from a list of cards that carry their own amounts. Both ShowCard overloads create a
 * child from the cardButton prefab, configure it through CardButton, and then overwrite its amount
 * label. Each public method sets the grid to reposition after its cards are added.
 */
using UnityEngine;
using System.Collections.Generic;

public class SysthesizeObj : MonoBehaviour {
	public GameObject cardButton;
	public GameObject mainPos;
	public UIGrid cardGrid;

	
	public UILabel money;	
	public UILabel endproduct;
    public UILabel material;

	public void ShowDate(int id)
	{
		endproduct.text = CommonData.Instance.TranslatedString(5110104);
		material.text = CommonData.Instance.TranslatedString(5110105);
		// The result card always shows amount 1 and sits under mainPos, not in the grid.
		ShowCard(id,1,mainPos);
		// A fragment id of 0 marks an empty slot, so only filled slots get a card; for example, a
		// recipe with Fragment1 and Fragment3 set adds two cards.
		if(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment1 != 0)
		{
			ShowCard(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment1, CommonData.Instance.MaterialSyntheticTable.Data[id].FragmentAmount1, cardGrid.gameObject);
		}
		if(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment2 != 0)
		{
			ShowCard(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment2, CommonData.Instance.MaterialSyntheticTable.Data[id].FragmentAmount2, cardGrid.gameObject);
		}
		if(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment3 != 0)
		{
			ShowCard(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment3, CommonData.Instance.MaterialSyntheticTable.Data[id].FragmentAmount3, cardGrid.gameObject);
		}
		if(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment4 != 0)
		{
			ShowCard(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment4, CommonData.Instance.MaterialSyntheticTable.Data[id].FragmentAmount4, cardGrid.gameObject);
		}
		// The grid lays out the newly added children when it next repositions.
		cardGrid.repositionNow = true;
		money.text = CommonData.Instance.MaterialSyntheticTable.Data[id].Cost.ToString();
				// Moves this object and every descendant, inactive ones included because of the
				// true argument, onto the Default layer, so the cards just created share it.
				gameObject.layer = LayerMask.NameToLayer("Default");
		foreach (Transform child in gameObject.GetComponentsInChildren<Transform>(true)) {
			child.gameObject.layer = gameObject.layer;
		}
	}

    /// <summary>
    /// Existing grid children are not removed, so a second call appends to the cards already shown.
    /// </summary>
    public void ShowLegendData(List<Game.Card> RewardDataList)
    {
        for(int i = 0;i < RewardDataList.Count;++i)
        {
            ShowCard(RewardDataList[i],cardGrid.gameObject);
        }
        cardGrid.repositionNow = true;
    }

    /// <summary>
    /// The added UIDragScrollView lets a drag on the card scroll the surrounding scroll view. If
    /// the prefab has no CardButton, the child is still added but stays unconfigured.
    /// </summary>
    private void ShowCard(int id,int amount,GameObject parent)
    {
        GameObject cardBtn = NGUITools.AddChild(parent,cardButton);
        cardBtn.AddComponent<UIDragScrollView>();
        CardButton cb = cardBtn.GetComponent<CardButton>();
        if (null != cb)
        {
            CardButton.Property pro = new CardButton.Property ();
            pro.isAmountShow = true;
            pro.card = MainUIGeneral.GenerateDefaultCard(id, false);
            pro.enableState = CardEnable.Normal;
            pro.isUsing = false;
            pro.isAmountShow = true;
            pro.sortType = SortType.Rank;
            pro.isLockShow = false;
            
            cb.ShowCardButton(pro, false);		
            cb.EnableSurpassPoint(false);
            // Set after ShowCardButton so the amount passed in is what the label shows.
            cb._cardAmount.text = amount.ToString();

        }
    }

    /// <summary>
    /// Builds a default card from cardData's ID only; the displayed amount comes from
    /// cardData.Amount.
    /// </summary>
    private void ShowCard(Game.Card cardData, GameObject parent) {
        GameObject cardBtn =  NGUITools.AddChild(parent,cardButton);
        cardBtn.AddComponent<UIDragScrollView>();
        CardButton cb = cardBtn.GetComponent<CardButton>();
        if (null != cb) {
            CardButton.Property pro = new CardButton.Property ();
            pro.isAmountShow = true;
            pro.card = MainUIGeneral.GenerateDefaultCard(cardData.Info.ID, false);
            pro.enableState = CardEnable.Normal;
            pro.isUsing = false;
            pro.isAmountShow = true;
            pro.sortType = SortType.Rank;
            pro.isLockShow = false;
            
            cb.ShowCardButton(pro, false);		
            cb.EnableSurpassPoint(false);
            cb._cardAmount.text = cardData.Amount.ToString();
        }
    }



	void Start () {
	
	}
	
	void Update () {
	
	}
}
