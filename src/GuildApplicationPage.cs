/*
 * Fills the guild application list with one prefab item per entry under "applicationmemberlist"
 * and gives each item RepostionGrid as its callback. Each call to that callback lowers the manager
 * page's pending count, destroys gPage.UIBStater once the count reaches zero, and re-enables the
 * grid.
 */
using UnityEngine;
using Game;

public class GuildApplicationPage : MonoBehaviour
{
    public GameObject ScrollPanel;

    public GuildManagerPage gPage;

    public void SetApplicationMemberItem(JSONObject jobj, GameObject parent)
    {
        JSONObject jApplication = jobj.GetField("applicationmemberlist");
        if (jApplication != null)
        {
            for (int i = 0; i < jApplication.list.Count; i++)
            {
                JSONObject jj = new JSONObject(jApplication.list[i].ToString());

                GameObject go = NGUITools.AddChild(ScrollPanel, Resources.Load("UILocal/Prefabs/GuildMemberApplicationItem") as GameObject);

                GuildMemberApplicationItem gItem = go.GetComponent<GuildMemberApplicationItem>();
                gItem.parent = parent;
                gItem.Init(jj, RepostionGrid);
            }

            ScrollPanel.GetComponent<UIGrid>().Reposition();

            // With fewer than four entries the list is marked not to drag when its content fits.
            if (jApplication.list.Count < 4)
            {
                ScrollPanel.GetComponent<UIScrollView>().disableDragIfFits = true;
            }
        }
    }

    public void RepostionGrid()
    {
        gPage.ApplicationMemberCount -= 1;

        if (gPage.ApplicationMemberCount <= 0)
        {
            Destroy(gPage.UIBStater.gameObject);
        }

        ScrollPanel.GetComponent<UIGrid>().enabled = true;
    }
}
