/*
 * Controls one bodyguard row in the tools box. Init reads a BodyGuardTable entry for labels, token
 * type, cost per use and use limit. The add and subtract buttons keep UseValue between 0 and limit
 * and report each cost change to the owner through OnChangeTotalCostValue. Before adding, the row
 * fetches the running totals through OnGetTotalCost, and if the player's balance can't cover one
 * more use it shows a tip instead. Both delegates must be set before either button is clicked.
 */
using Game;
using UnityEngine;

public class EscortTool : MonoBehaviour
{
	/// <summary>
	/// Returns the owner's running totals, indexed by token type - 1.
	/// </summary>
	public delegate int[] GetTotalCostDel();

	public delegate void ChangeTotalCostValueDel(int coinType, int changeValue);

	public UILabel TitleLabel;

	public UILabel InfoLabel;

	public UILabel HpValueLabel;

	public UILabel DamageLabel;

	public UILabel NeedCostLabel;

	public UILabel CostCountLabel;

	public UISprite Icon;

	public UIButton SubtractBtn;

	public UIButton AddBtn;

	public UILabel UseCountLabel;

	public GetTotalCostDel OnGetTotalCost;

	public ChangeTotalCostValueDel OnChangeTotalCostValue;

	/// <summary>
	/// Number of uses chosen; the tools box reads it when OK is pressed.
	/// </summary>
	public int UseValue;

	private int limit;

	private int type;

	private int costCount;

	private AllTip tip;

	public void Init(int id)
	{
		EventDelegate.Add(AddBtn.onClick, OnAddBtnClick);
		EventDelegate.Add(SubtractBtn.onClick, OnSubBtnClick);
		type = CommonData.Instance.BodyGuardTable.Data[id].m_TokenType;
		TitleLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.BodyGuardTable.Data[id].m_NameID);
		InfoLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.BodyGuardTable.Data[id].m_ContentID);
		HpValueLabel.text = CommonData.Instance.TranslatedString(5067043) + CommonData.Instance.TranslatedString(CommonData.Instance.BodyGuardTable.Data[id].m_HPUICID);
		DamageLabel.text = CommonData.Instance.TranslatedString(5067044) + CommonData.Instance.TranslatedString(CommonData.Instance.BodyGuardTable.Data[id].m_ATKUICID);
		NeedCostLabel.text = CommonData.Instance.TranslatedString(5067045);
		costCount = CommonData.Instance.BodyGuardTable.Data[id].m_TokenNum;
		CostCountLabel.text = costCount.ToString();
		Icon.spriteName = ((type == 1) ? "kf_n1_p110" : "kf_n1_p109");
		limit = CommonData.Instance.BodyGuardTable.Data[id].m_Limit;
		UseCountLabel.text = UseValue + "/" + limit;
	}

	private void OnAddBtnClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree");
		// Type 1 checks pvpPoint[9] against totals[0] and type 2 checks pvpPoint[9000] against
		// totals[1]; for example, balance 50, total 40 and cost 15 gives 55, so the add is
		// refused. Any other type skips the balance check.
		if ((type == 1 && GameApp.Instance.SelfData.pvpPoint[9] < OnGetTotalCost()[0] + costCount) || (type == 2 && GameApp.Instance.SelfData.pvpPoint[9000] < OnGetTotalCost()[1] + costCount))
		{
			// The tip is created only while no tip is held; the reference is kept across clicks.
			if (tip == null)
			{
				GameObject gameObject = Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject;
				tip = (GameObject.Instantiate(gameObject) as GameObject).GetComponent<AllTip>();
				if (gameObject != null)
				{
					tip.ShowTip(CommonData.Instance.TranslatedString(5068211));
					// Parented three levels up so the tip sits above the scroll contents.
					tip.gameObject.transform.parent = base.gameObject.transform.parent.transform.parent.transform.parent;
					tip.gameObject.layer = LayerMask.NameToLayer("Default");
					tip.gameObject.GetComponent<UIPanel>().depth = 50;
					tip.gameObject.transform.localPosition = Vector3.zero;
					tip.gameObject.transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
					tip.gameObject.transform.localScale = Vector3.one;
				}
				tip.gameObject.layer = LayerMask.NameToLayer("Default");
				// Copies the layer to every child so the whole tip renders on one layer.
				Transform[] tipTransforms = tip.gameObject.GetComponentsInChildren<Transform>();
				foreach (Transform transform in tipTransforms)
				{
					transform.gameObject.layer = tip.gameObject.layer;
				}
			}
		}
		else if (UseValue + 1 <= limit)
		{
			// type - 1 turns token type 1 or 2 into index 0 or 1 of the owner's totals.
			OnChangeTotalCostValue(type - 1, costCount);
			UseValue++;
			UseValue = ((UseValue > limit) ? limit : UseValue);
			UseCountLabel.text = UseValue + "/" + limit;
		}
	}

	private void OnSubBtnClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree");
		// At zero nothing is reported, so the owner's total can't drop below what the rows have
		// added.
		if (UseValue > 0)
		{
			OnChangeTotalCostValue(type - 1, -costCount);
			UseValue = ((UseValue > 0) ? (UseValue - 1) : 0);
			UseCountLabel.text = UseValue + "/" + limit;
		}
	}
}
