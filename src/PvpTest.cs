/*
 * Debug helpers for real-time PvP matchmaking. A host joins the lobby and answers guest requests
 * through an on-screen dialog with a timeout. A guest joins a chosen or automatically picked room,
 * and retries through the lobby until manual matching is turned on.
 */
using System;
using System.Linq;
using UnityEngine;

public class PvpTest
{
    public static void JoinLobby()
    {
        CDaemon<RealTimePvp>.Instance.JoinLobby(OnGuestJoinRoom);
    }

    public static void JoinRoom(string roomId = null)
    {
        // Auto match
        if (RealTimePvp.manualMatch)
        {
            if (roomId == null)
            {
                // Picks the first listed room not owned by this player; when there is none, the
                // default pair's Key is null and the not-found branch runs.
                roomId = RealTimePvp.RoomList.FirstOrDefault(x => x.Key != Network.player.guid).Key;
            }

            if (roomId != null)
            {
                CDaemon<RealTimePvp>.Instance.JoinRoom(roomId, ok =>
                {
                    Debug.Log("JoinRoom: " + ok);
                    if (!ok)
                    {
                        PvpController.Instance.onStartGame -= CDaemon<RealTimePvp>.Instance.LoadFightingPage;
                        CDaemon<RealTimePvp>.Instance.StopPvpCoroutine();
                    }
                });
                // Hooks the fighting-page load to the game start and starts the PvP coroutine; the
                // failure callback above undoes both.
                PvpController.Instance.onStartGame += CDaemon<RealTimePvp>.Instance.LoadFightingPage;
                CDaemon<RealTimePvp>.Instance.StartPvpCoroutine();
            }
            else
            {
                Debug.Log($"Room [{roomId ?? "null"}] not found");
            }

        }else
        {
            CDaemon<RealTimePvp>.Instance.JoinLobby(null);
            // Retries every 2 seconds for as long as manualMatch stays false.
            CDaemon.DelayCall(2f, () => JoinRoom(roomId));
        }
    }

    private static void OnGuestJoinRoom(Pvp.Player guest, Action<bool> acceptCallback)
    {
        bool closeDialog = false;
        // The deadline is measured in real time, so the countdown keeps running even when the time
        // scale is 0; after truncation the first count shown is 10.
        float expired = Time.realtimeSinceStartup + 11;
        Action dialog = () =>
        {
            float t = expired - Time.realtimeSinceStartup;
            GUILayout.BeginVertical(GUI.skin.window);
            GUILayout.Label($"The player \"{guest.name}\" want to play with you. Do you agree?\nSay \"No\" in <b>{(int)Mathf.Max(0, t)}</b> seconds.");
            GUILayout.BeginHorizontal();
            {                
                if (GUILayout.Button("Yes"))
                {
                    closeDialog = true;
                    CDaemon<RealTimePvp>.Instance.StartPvpCoroutine();
                    CDaemon<RealTimePvp>.Instance.LoadFightingPage();
                    acceptCallback(true);
                }
                // The timeout can decline only during a Repaint event, not during layout or input
                // events.
                if (GUILayout.Button("No") || (Event.current.type == EventType.Repaint && t < 0))
                {
                    closeDialog = true;
                    acceptCallback(false);
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        };
        CDaemon.onGUI += dialog;
        // The dialog stays registered until an answer sets closeDialog, and is then removed from
        // onGUI.
        CDaemon.UntilCall(()=> closeDialog, ()=> CDaemon.onGUI -= dialog );
    }
}
