using UnityEngine;


public class WuItem : MonoBehaviour
{
	/// <summary>
	/// 卡牌按钮模板
	/// </summary>
    public GameObject CardButtonPref;
	/// <summary>
	/// 卡牌按钮
	/// </summary>
	public GameObject CardBtn;
	/// <summary>
	/// 挂载响应系统基类
	/// </summary>
	public GameObject parent;
	/// <summary>
	/// 卡牌信息
	/// </summary>
	public Game.Card getCard;

	/// <summary>
	/// 抽取到的Card 在卡牌集合里 的ID
	/// </summary>
	public int id;

	void Start()
	{

	}

	void Update()
	{

	}
    
	/// <summary>
	/// Instantiates a card button as a child and shows the card for infoID; without a
	/// CardButtonPref assigned nothing is created and only id is stored.
	/// </summary>
	public void SetItem(int infoID)
	{
		id = infoID;
		if(CardButtonPref != null)
		{
			//实例化
			GameObject tmp = NGUITools.AddChild(this.gameObject, CardButtonPref);
			CardBtn = tmp;
			//复位坐标
			CardBtn.transform.localPosition = Vector3.zero;
			if(CardBtn != null)
			{
				//获取Cardbutton 组件实例信息
				CardButton btn = CardBtn.GetComponent<CardButton>();
				//生成新卡
				getCard = MainUIGeneral.GenerateDefaultCard(infoID, false);
				btn.GetComponent<CardButton>().QualityBtnCard = getCard;
				// The collider is switched off so the displayed card cannot be clicked until
				// RunChangeCardBtnMessage wires a handler.
				btn.GetComponent<BoxCollider>().enabled = false;
				btn.ShowAtlasCardButton(getCard, true, false);

			}
		}
	}
	/// <summary>
	/// 运行卡牌功能点击提示 控制
	/// </summary>
	public void RunChangeCardBtnMessage(){
		// Does nothing before SetItem has created the button, so call it afterwards; clicks are
		// routed to "OnCardBtnClick" on parent.
		if(CardBtn != null)
		{
			//运行ChangeCardButtonMessage函数
			CardBtn.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnCardBtnClick");
		}
	}
}
