/*
 * Plays two startup movies in sequence, then loads the update scene on top of the current one. It
 * removes the blocking backdrop once loading finishes.
 */
using UnityEngine;
using System.Collections;

public class PlayLOGOScript : MonoBehaviour {

	public GameObject BgBlock;			//開場動畫時要擋住開啟內容
	public GameObject pelvoNoLogo;		//開場動畫圖層
	
	// Use this for initialization
	void Awake () {
		pelvoNoLogo.SetActive(false);
	}

	void Start () {
		StartCoroutine("ShowISLogo");
	}

	IEnumerator ShowISLogo()
	{
		
		// Hidden controls mean this movie cannot be skipped. The second movie uses CancelOnInput,
		// so a tap ends it.
		Handheld.PlayFullScreenMovie("IS_1000x600.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit); //撥放 IS 動畫
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Camera camera = FindObjectOfType<Camera> ();
		if (camera != null) {
			// Turns off the first camera found, so the scene stops rendering behind the movies.
			camera.enabled = false;
				}
		yield return new WaitForEndOfFrame();

		Handheld.PlayFullScreenMovie ("KANG_FU.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit); // 撥放KF opening
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Game.GameApp.lowEndMode = Game.GameApp.lowEndMode;
		AsyncOperation async = Application.LoadLevelAdditiveAsync("UpdatePage");
		yield return async;
	    Destroy(BgBlock);//關閉暫時擋住其他內容的黑幕
	}
}
