/*
 * Replaces Unity's master server host registry with calls to a game backend, sent through the
 * app's message handler. RegisterHost sends the full host description once its condition holds,
 * then a coroutine periodically refreshes the player count and re-registers if the backend rejects
 * the refresh. RequestHostList fills a local cache from the reply and broadcasts HostListReceived,
 * after which PollHostList returns a copy of the cache. UnregisterHost stops the refresh loop
 * through the shared updateHost flag. updateRate and dedicatedServer forward to Unity's own
 * MasterServer, while ipAddress and port discard writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



namespace WebService
{
	public class MasterServer
	{
	
		
		/// <summary>
		/// Set while UpdateHost runs; clearing it ends the loop at its next frame.
		/// </summary>
		private static bool updateHost;
		
		private static List<HostData> 				hostList = new List<HostData>();



		private static Action<string> etv;


		#region Properties
		
		public static string ipAddress
		{
			// Writes are discarded; reads give an empty string here and 0 for port.
			set{}get{return string.Empty;}
		}
		public static int port
		{
			set{}get{return 0;}
		}
		public static int	updateRate
		{
			set
			{
				UnityEngine.MasterServer.updateRate = value;
			}
			get
			{
				return UnityEngine.MasterServer.updateRate;
			}
		}

		public static bool	dedicatedServer
		{
			set
			{
				UnityEngine.MasterServer.dedicatedServer = value;
			}
			get
			{
				return UnityEngine.MasterServer.dedicatedServer;
			}
		}
		#endregion
		
		public static void ClearHostList()
		{
			hostList.Clear();
		}

		public static HostData[] PollHostList()
		{
			return hostList.ToArray();
		}

		public static void RegisterHost(string gameTypeName, string gameName, string comment = "", bool allowNat = true)
		{
			if(!Network.isServer)
			{
				Debug.LogError("It's not possible to register a host until it is running.");
				return;
			}

			// Registration is handed to CDaemon.UntilCall, with the condition that Unity's
			// external port is not 65535 or that NAT is not requested.
			CDaemon.UntilCall( ()=> Network.player.externalPort != 65535 || !allowNat ,
                               ()=>{

				// The host counts itself unless the server is dedicated: 3 connections with
				// maxConnections 4 report 4 players out of 5.
				var post = new Dictionary<string, object>()
				{
					{"gameType", gameTypeName},
					{"gameName", gameName},
					{"comment", comment},
					{"useNat", allowNat && !Network.HavePublicAddress()},
					{"connectedPlayers", Network.connections.Length + (dedicatedServer ? 0 : 1)},
					{"playerLimit", Network.maxConnections + (dedicatedServer ? 0 : 1)},
					{"internalIp", Network.player.ipAddress},
					{"internalPort", Network.player.port},
					{"externalIp", Network.player.externalIP},
					{"externalPort", Network.player.externalPort},
					{"guid", Network.player.guid},
					{"passwordProtected", !string.IsNullOrEmpty(Network.incomingPassword)}
				};

                Game.GameApp.Instance.MsgHandler.Send("match/registerHost", post, (json)=>{

                    CJsonValue hostData = new CJsonValue(json);
                    
                    if(hostData.Get<bool>("result"))
                    {
                        // Only a true "result" starts the refresh coroutine, which keeps this same
                        // dictionary for any later re-registration.
                        CDaemon<CDaemon>.Instance.StartCoroutine(UpdateHost(post));   
                    }

                }, true);

		    } );



		}
		
		static IEnumerator UpdateHost(Dictionary<string, object> post)
		{
			updateHost = true;
			float updateTime = Time.realtimeSinceStartup;
			var updateKeys = new string[]{"guid", "connectedPlayers"};
			while(Network.isServer && updateHost)
			{
				// updateRate is read as seconds of real time between refreshes.
				if(Time.realtimeSinceStartup - updateTime > updateRate)
				{
					
					updateTime = Time.realtimeSinceStartup;
					
					post["connectedPlayers"] = Network.connections.Length + (dedicatedServer ? 0 : 1);
					// A refresh sends only guid and connectedPlayers.
					var update = post.Where((i)=>updateKeys.Contains(i.Key)).ToDictionary((i)=>i.Key, (i)=>i.Value);

                    Game.GameApp.Instance.MsgHandler.Send("match/updateHost", update, (json)=>{

                        // This local updateHost shadows the static flag and does not change it.
                        CJsonValue updateHost = new CJsonValue(json);
                        
                        // 若要更新，則重新註冊。
                        if(!updateHost.Get<bool>("result"))
                        {
                            // A rejected refresh re-sends the whole post, including the latest
                            // player count, and ignores the reply.
                            Game.GameApp.Instance.MsgHandler.Send("match/registerHost", post, null, true);
                        }
                        
                    }, true);

      
				}
				yield return null;
			}
			updateHost = false;
		}


		public static void RequestHostList(string gameTypeName)
		{
            Game.GameApp.Instance.MsgHandler.Send("match/requestHostList", new Dictionary<string, object>{{"gameTypeName", gameTypeName}}, (json)=>{

                CJsonValue hostsData = new CJsonValue(json);

                // The cache is cleared only when a reply arrives, so PollHostList returns the old
                // list until then.
                hostList.Clear();
                
                // Each host is a positional list of ten fields; an entry that is too short or
                // fails conversion is logged and skipped, and the rest are kept.
                foreach(IList hostData in hostsData.GetList())
                {
                    try
                    {
                        hostList.Add(new HostData()
                                       {
                            gameType = hostData[0].ToString(),
                            gameName = hostData[1].ToString(),
                            comment = hostData[2].ToString(),
                            useNat = Convert.ToBoolean(hostData[3]),
                            connectedPlayers = Convert.ToInt32(hostData[4]),
                            playerLimit = Convert.ToInt32(hostData[5]),
                            ip = new string[]{hostData[6].ToString()},
                            port = Convert.ToInt32(hostData[7]),
                            guid = hostData[8].ToString(),
                            passwordProtected = Convert.ToBoolean(hostData[9])
                        });
                    }
                    catch(Exception e) { Debug.LogException(e); }
                }

                // Every root GameObject receives OnMasterServerEvent with HostListReceived, and
                // objects without that handler are skipped.
                foreach(var gameObject in  UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where((i)=>i.transform.parent == null))
                    gameObject.BroadcastMessage("OnMasterServerEvent", MasterServerEvent.HostListReceived, SendMessageOptions.DontRequireReceiver);
                
            }, true);




		}
		
		public static void UnregisterHost()
		{
			updateHost = false;
			// The host to remove is identified only by this server's Guid.
			Game.GameApp.Instance.MsgHandler.Send("match/unregisterHost", new Dictionary<string, object>{{"guid", Network.player.guid}}, null, true);
		}
	}
}
