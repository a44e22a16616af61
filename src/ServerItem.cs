/*
 * Shows one server entry. Assigning ServerInfo writes "id.name" to the name label and a status
 * text and color to the type label; assigning null hides the object.
 */
using UnityEngine;

public class ServerItem : MonoBehaviour {

	public UILabel serverName;
	public UILabel serverType;

	private ServerInfo serverInfo;
	public ServerInfo ServerInfo {
		get { return serverInfo; }
		// Option text wins over status and is colored white. A status outside the four cases keeps
		// the previous text and color, which matters when an item is reassigned.
		set {
			serverInfo = value;
			if(serverInfo == null) {
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			serverName.text = serverInfo.id.ToString() + "." + serverInfo.name;
            if (!string.IsNullOrEmpty(serverInfo.option))
            {
                serverType.text = serverInfo.option;
                serverType.color = new Color(1f, 1f, 1f, 1f);
            }
            else if (serverInfo.status == ServerInfo.Status.New) {
				serverType.text = CommonData.Instance.TranslatedLocalString(301);
				serverType.color = new Color(0, 1f, 0, 1f);
			} else if (serverInfo.status == ServerInfo.Status.Low) {
				serverType.text = CommonData.Instance.TranslatedLocalString(300);
				serverType.color = new Color(1f, 1f, 1f, 1f);
			} else if (serverInfo.status == ServerInfo.Status.Normal) {
				serverType.text = CommonData.Instance.TranslatedLocalString(302);
				serverType.color = new Color(220f/255f,150f/255f, 0, 1f);
			} else if (serverInfo.status == ServerInfo.Status.High) {
				serverType.text = CommonData.Instance.TranslatedLocalString(303);
				serverType.color =new Color(1f, 0, 0, 1f);
			}
		}
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
