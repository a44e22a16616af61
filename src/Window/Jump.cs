/*
 * Static helpers that spawn short-lived UI effects under a given parent. ShowJumpLabel shows "+"
 * with an amount and plays a sound. ShowLvUp shows a level-up effect on the Default layer and
 * plays a one-shot sound.
 */
using UnityEngine;

namespace Window
{
    public class Jump : MonoBehaviour
    {
        public static void ShowJumpLabel(GameObject pos, int JumpExp)
        {
            GameObject Jump = NGUITools.AddChild(pos, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
            Jump.GetComponent<JumpUpLabel>().Label.text = "+" + JumpExp;
            GameAudioManager.PlaySound("Sound/UI/UI_expdrink");
        }
        
        public static void ShowLvUp(GameObject pos)
        {

              GameObject goLvUpSfx=  NGUITools.AddChild(pos, Resources.Load("UILocal/SFX/LvUp") as GameObject);
              goLvUpSfx.layer = LayerMask.NameToLayer("Default");
              goLvUpSfx.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
              goLvUpSfx.transform.GetChild(0).GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
              // The closure captures goLvUpSfx, so the delayed call destroys exactly this effect
              // instance.
              CDaemon.DelayCall(1, delegate () 
              {
                  GameObject.Destroy(goLvUpSfx);
              });
              GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_up_effect", Vector3.zero);
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
