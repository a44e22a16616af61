/*
 * Wraps the guild, guild challenge, unlock-reward and related requests of the game's web service
 * as paired methods on MessageHandler. Each request method creates a message object, copies its
 * arguments onto the message's fields and passes it to _SendMsg along with the matching _On
 * callback. When the reply arrives, the callback turns the CWebServiceResult into the typed
 * message through _ProcessReceiveMsg. In most cases it then sends the message to Listener when
 * ErrorCode is None or when HandleErrorByCallback is set, and to HandleErrors otherwise. The
 * level-group reply is also parsed into challengeOpenDic, challengeTimeDic and levelDataDic, and
 * the unlock replies add their cards to SelfData after the listener has run.
 */
using UnityEngine;
using System.IO.Compression;
using System.Collections.Generic;
using WebService;
using Game;

public partial class MessageHandler
{
		#region Get Guild Info-工会总览.

		/// <summary>
		/// A successful reply and a failed reply in callback mode both reach
		/// Listener.OnGetGuildData, so a listener in callback mode must check ErrorCode itself.
		/// HandleErrors takes over only when HandleErrorByCallback is off.
		/// </summary>
		public void _OnGetGuildData (CWebServiceResult rslt)
		{
				// _ProcessReceiveMsg decodes the raw result, and the as cast expects it to yield a
				// GetGuildData for this callback.
				GetGuildData msg = _ProcessReceiveMsg (rslt) as GetGuildData;
				Guild guild = new Guild (msg._jsString);
				if (msg.ErrorCode == ErrorCode.None) {
						Listener.OnGetGuildData (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnGetGuildData (msg);
						} else {
								HandleErrors (msg);
						}
				}
					
		}

		#region Get Guild Info-获取公会信息.

		/// <summary>
		/// Request without parameters; the reply is routed to _OnGetGuildInfo.
		/// </summary>
		public void GetGuildInfo ()
		{ 
				Debug.Log ("GetGuildInfo");
				GetGuildInfo msg = new GetGuildInfo (); 
				_SendMsg (msg, _OnGetGuildInfo); 
		} 
		 
		/// <summary>
		/// Unlike the simpler handlers, this one also checks the reply's own _result and _error
		/// fields, so a reply with ErrorCode None can still end in HandleErrors.
		/// </summary>
		public void _OnGetGuildInfo (CWebServiceResult rslt)
		{ 
				Debug.Log ("_OnGetGuildInfo"); 
				 
				GetGuildInfo msg = _ProcessReceiveMsg (rslt) as GetGuildInfo; 
				 Debug.Log ("msg._result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) {  
						if (msg._result == true) { 
								Listener.OnGetGuildInfo (msg); 
						} else {
								// With ErrorCode None and _result false, _error 0 or 9 still goes
								// to the listener. For example, _error 9 reaches OnGetGuildInfo,
								// while _error 3 goes to HandleErrors.
								if (msg._error == 0 || msg._error == 9) {
										Listener.OnGetGuildInfo (msg); 
								} else {
										HandleErrors (msg); 
								}
						} 
				} else { 
						// In callback mode the listener gets only replies whose _result is true. A
						// failed reply whose _result is false goes to HandleErrors even though
						// HandleErrorByCallback is set.
						if (HandleErrorByCallback) { 
								if (msg._result == true) { 
										Listener.OnGetGuildInfo (msg); 
								} else { 
										HandleErrors (msg); 
								} 
						} else { 
								HandleErrors (msg);
						} 
				} 
		} 

		#endregion

		#region Get Guild MemberList-获取工会成员列表.

		/// <summary>
		/// Request without parameters; the reply is routed to _OnGetGuildMemberAll.
		/// </summary>
		public void GetGuildMemberAll ()
		{	
				Debug.Log ("GetGuildMemberAll");
				GetGuildMemberAll msg = new GetGuildMemberAll ();		
				_SendMsg (msg, _OnGetGuildMemberAll);
		}
		
		/// <summary>
		/// Both _result branches call the same listener method, so the reply reaches
		/// OnGetGuildMemberAll whenever ErrorCode is None or HandleErrorByCallback is set. The
		/// listener has to check _result itself.
		/// </summary>
		public void _OnGetGuildMemberAll (CWebServiceResult rslt)
		{
				GetGuildMemberAll msg = _ProcessReceiveMsg (rslt) as GetGuildMemberAll;
				Debug.Log ("msg._result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						if (msg._result == true) {
								Listener.OnGetGuildMemberAll (msg);
						} else {
									Listener.OnGetGuildMemberAll (msg);
							} 
				} else {
						if (HandleErrorByCallback) {
								if (msg._result == true) {
										Listener.OnGetGuildMemberAll (msg);
								} else {
										Listener.OnGetGuildMemberAll (msg);
								}
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Get Guild DonateList-获取工会捐献记录.

		/// <summary>
		/// Request without parameters; the reply is routed to _OnGetGuildDonateList.
		/// </summary>
		public void GetGuildDonateList ()
		{	
				Debug.Log ("GetGuildDonateList");
				GetGuildDonateList msg = new GetGuildDonateList ();		
				_SendMsg (msg, _OnGetGuildDonateList);
		}
		
		/// <summary>
		/// As with the member list, _result does not change the route. The listener sees every
		/// reply unless ErrorCode is set and callback mode is off.
		/// </summary>
		public void _OnGetGuildDonateList (CWebServiceResult rslt)
		{
				GetGuildDonateList msg = _ProcessReceiveMsg (rslt) as GetGuildDonateList;
				Debug.Log ("msg._result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						if (msg._result == true) {
								Listener.OnGetGuildDonateList (msg);
						} else {
								Listener.OnGetGuildDonateList (msg);							
						} 
				} else {
						if (HandleErrorByCallback) {
								if (msg._result == true) {
										Listener.OnGetGuildDonateList (msg);
								} else {
										Listener.OnGetGuildDonateList (msg);
								}
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Get Guild Donate-公会捐献.

		/// <summary>
		/// money, donateId and donatetype are copied as given onto money, donateid and donatetype.
		/// No range or sign check is done here.
		/// </summary>
		public void GetGuildDonate (int money, int donateId, int donatetype)
		{ 
				GetGuildDonate msg = new GetGuildDonate ();
				msg.money = money;
				msg.donateid = donateId;
				msg.donatetype = donatetype;
				_SendMsg (msg, _OnGetGuildDonate);
		}
		 
		/// <summary>
		/// Uses the standard routing: success or callback mode goes to OnGetGuildDonate, otherwise
		/// HandleErrors.
		/// </summary>
		public void _OnGetGuildDonate (CWebServiceResult rslt)
		{ 
				GetGuildDonate msg = _ProcessReceiveMsg (rslt) as GetGuildDonate; 
				Debug.Log ("msg._result:" + msg._result); 
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnGetGuildDonate (msg); 
				} else { 
						if (HandleErrorByCallback) { 
								Listener.OnGetGuildDonate (msg); 
						} else { 
								HandleErrors (msg); 
						} 
				}
		}

		#endregion

		#region Guild Boss-工会弹劾稻草人.

		/// <summary>
		/// Request without parameters; the reply goes to Listener.OnLetBoss through
		/// _OnGuildLetBoss.
		/// </summary>
		public void GuildLetBoss ()
		{
				Debug.Log ("GuildRemoveViceBoss");
				GuildLetBoss msg = new GuildLetBoss ();		
				_SendMsg (msg, _OnGuildLetBoss);
		}
		
		public void _OnGuildLetBoss (CWebServiceResult rslt)
		{
				GuildLetBoss msg = _ProcessReceiveMsg (rslt) as GuildLetBoss;
				Debug.Log ("msg._result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnLetBoss (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnLetBoss (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Guild ReBOSS-工会投票罢免稻草人.

		/// <summary>
		/// Request without parameters; the reply goes to Listener.OnRemoveBoss through
		/// _OnGuildRemoveBoss.
		/// </summary>
		public void GuildRemoveBoss ()
		{
				Debug.Log ("GuildRemoveBoss");
				GuildRemoveBoss msg = new GuildRemoveBoss ();		
				_SendMsg (msg, _OnGuildRemoveBoss);
		}
		
		public void _OnGuildRemoveBoss (CWebServiceResult rslt)
		{
				GuildRemoveBoss msg = _ProcessReceiveMsg (rslt) as GuildRemoveBoss;
				Debug.Log ("msg._result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnRemoveBoss (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnRemoveBoss (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Search Guild Adviser-查询推荐工会.

		/// <summary>
		/// Request without parameters; the reply is handed to OnGetProposeGuilds under the standard
		/// routing.
		/// </summary>
		public void GetProposeGuilds ()
		{
				GetProposeGuilds msg = new GetProposeGuilds ();		
				_SendMsg (msg, _OnGetProposeGuilds);
		}
		
		public void _OnGetProposeGuilds (CWebServiceResult rslt)
		{				
				GetProposeGuilds msg = _ProcessReceiveMsg (rslt) as GetProposeGuilds;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnGetProposeGuilds (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnGetProposeGuilds (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Search Guild-搜索公会.

		/// <summary>
		/// The name string is sent unchanged as _GuildName. No trimming or empty-string check
		/// happens here.
		/// </summary>
		public void SearchGuild (string name)
		{
				SearchGuild msg = new SearchGuild ();	
				msg._GuildName = name;
				_SendMsg (msg, _OnSearchGuild);
		}
		
		public void _OnSearchGuild (CWebServiceResult rslt)
		{
				SearchGuild msg = _ProcessReceiveMsg (rslt) as SearchGuild;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnSearchGuild (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnSearchGuild (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Change Guild Flag-修改公会旗帜.

		/// <summary>
		/// The three flag parts go out together in one message as separate strings, in up, middle
		/// and down order.
		/// </summary>
		public void SetGuildFlage (string flagup, string flagmid, string flagdown)
		{
				SetGuildFlage msg = new SetGuildFlage ();	
				msg._FlagUp = flagup;
				msg._FlagMid = flagmid;
				msg._FlagDown = flagdown;
				_SendMsg (msg, _OnSetGuildFlage);
		}
		
		public void _OnSetGuildFlage (CWebServiceResult rslt)
		{
				SetGuildFlage msg = _ProcessReceiveMsg (rslt) as SetGuildFlage;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnSetGuildFlage (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnSetGuildFlage (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Change Guild Job-转让工会权限.
				
		/// <summary>
		/// The GuildJob enum is sent as its integer value, so renumbering GuildJob members changes
		/// what the server receives. The two Debug.Log calls only trace the inputs.
		/// </summary>
		public void SetJob (long accountid, GuildJob job)
		{
				Debug.Log ("SetJob accountId:" + accountid);
				Debug.Log ("SetJob job:" + job.ToString ());
				SetJob msg = new SetJob ();
				msg._Target = accountid;
				msg._Job = (int)job;
				_SendMsg (msg, _OnSetJob);
		}

		public void _OnSetJob (CWebServiceResult rslt)
		{
				SetJob msg = _ProcessReceiveMsg (rslt) as SetJob;
				Debug.Log ("msg._result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnSetJob (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnSetJob (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Public Message-修改公会公告.
	
		/// <summary>
		/// The message text is copied unchanged into _Message; the reply goes to
		/// OnSetPublicMessage.
		/// </summary>
		public void SetPublicMessage (string message)
		{
				SetPublicMessage msg = new SetPublicMessage ();	
				msg._Message = message;
				_SendMsg (msg, _OnSetPublicMessage);
		}
		
		public void _OnSetPublicMessage (CWebServiceResult rslt)
		{
				SetPublicMessage msg = _ProcessReceiveMsg (rslt) as SetPublicMessage;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnSetPublicMessage (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnSetPublicMessage (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Give Personal Message-私域内修改公会宣言.

		/// <summary>
		/// Same shape as SetPublicMessage, but it uses the SetPrivateMessage message type and
		/// listener method.
		/// </summary>
		public void SetPrivateMessage (string message)
		{
				SetPrivateMessage msg = new SetPrivateMessage ();	
				msg._Message = message;
				_SendMsg (msg, _OnSetPrivateMessage);
		}
		
		public void _OnSetPrivateMessage (CWebServiceResult rslt)
		{
				SetPrivateMessage msg = _ProcessReceiveMsg (rslt) as SetPrivateMessage;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnSetPrivateMessage (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnSetPrivateMessage (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Change NewAddRestriction-修改申请条件.

		/// <summary>
		/// The join-type enum travels as an int in _NewAddRestriction, next to the level limit
		/// _LvRestriction, in the same request.
		/// </summary>
		public void SetNewAddRestriction (int _LvRestriction, GuildNewAddType type)
		{
				SetNewAddRestriction msg = new SetNewAddRestriction ();	
				msg._LvRestriction = _LvRestriction;
				msg._NewAddRestriction = (int)type;
				_SendMsg (msg, _OnSetNewAddRestriction);
		}
		
		public void _OnSetNewAddRestriction (CWebServiceResult rslt)
		{
				SetNewAddRestriction msg = _ProcessReceiveMsg (rslt) as SetNewAddRestriction;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnSetNewAddRestriction (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnSetNewAddRestriction (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Guild KickOut-踢出公会.

		/// <summary>
		/// Sends AccountID as _AccountID; the reply goes to OnAddMember under the standard routing.
		/// </summary>
		public void AddMember (long AccountID)
		{
				AddMember msg = new AddMember ();		
				msg._AccountID = AccountID;
				_SendMsg (msg, _OnAddMember);
		}
		
		public void _OnAddMember (CWebServiceResult rslt)
		{
				AddMember msg = _ProcessReceiveMsg (rslt) as AddMember;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnAddMember (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnAddMember (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Guild Join-成员申请加入工会.

		/// <summary>
		/// The argument is the id of the guild being applied to, copied into _targetid.
		/// </summary>
		public void ApplicationMember (long TargetGuildID)
		{
				ApplicationMember msg = new ApplicationMember ();	
				msg._targetid = TargetGuildID;
				_SendMsg (msg, _OnApplicationMember);
		}
		
		public void _OnApplicationMember (CWebServiceResult rslt)
		{
				ApplicationMember msg = _ProcessReceiveMsg (rslt) as ApplicationMember;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnApplicationMember (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnApplicationMember (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Guild Core-成员申请核心权限.

		/// <summary>
		/// Request without parameters; the reply goes to OnApplicationMaster.
		/// </summary>
		public void ApplicationMaster ()
		{
				ApplicationMaster msg = new ApplicationMaster ();		
				_SendMsg (msg, _OnApplicationMaster);
		}
		
		public void _OnApplicationMaster (CWebServiceResult rslt)
		{
				ApplicationMaster msg = _ProcessReceiveMsg (rslt) as ApplicationMaster;
				Debug.Log ("msg result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnApplicationMaster (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnApplicationMaster (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Delete Member-删除成员.
		
		/// <summary>
		/// targetid identifies the member to remove and is stored in _targetid.
		/// </summary>
		public void DelMember (long targetid)
		{
				DelMember msg = new DelMember ();	
				msg._targetid = targetid;
				_SendMsg (msg, _OnDelMember);
		}
		
		public void _OnDelMember (CWebServiceResult rslt)
		{
				DelMember msg = _ProcessReceiveMsg (rslt) as DelMember;
				Debug.Log ("msg result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnDelMember (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnDelMember (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#endregion

		#region Get Guild Info Gift-工会礼物.

		#region Appication Gift-申请受赠.

		/// <summary>
		/// giftid selects the gift being applied for and is sent as _giftid.
		/// </summary>
		public void ApplicationGift (int giftid)
		{
				ApplicationGift msg = new ApplicationGift ();	
				msg._giftid = giftid;
				_SendMsg (msg, _OnApplicationGift);
		}
		
		public void _OnApplicationGift (CWebServiceResult rslt)
		{
				ApplicationGift msg = _ProcessReceiveMsg (rslt) as ApplicationGift;
				Debug.Log ("msg result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnApplicationGift (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnApplicationGift (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Break Barrier-终极挑战破坏结界.
		
		/// <summary>
		/// money is sent as _money; the reply goes to OnGuildLevelTimeCharged under the standard
		/// routing.
		/// </summary>
		public void GuildLevelTimeCharged (int money)
		{
				GuildLevelTimeCharged msg = new GuildLevelTimeCharged ();	
				msg._money = money;
				_SendMsg (msg, _OnGuildLevelTimeCharged);
		}
		
		public void _OnGuildLevelTimeCharged (CWebServiceResult rslt)
		{
				GuildLevelTimeCharged msg = _ProcessReceiveMsg (rslt) as GuildLevelTimeCharged;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnGuildLevelTimeCharged (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnGuildLevelTimeCharged (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}
		#endregion

		#region Get Apply Member-获取申请列表.

		/// <summary>
		/// Request without parameters; the reply goes to OnGetApplicationMember.
		/// </summary>
		public void GetApplicationMember ()
		{
				GetApplicationMember msg = new GetApplicationMember ();		
				_SendMsg (msg, _OnGetApplicationMember);
		}
		
		public void _OnGetApplicationMember (CWebServiceResult rslt)
		{
				GetApplicationMember msg = _ProcessReceiveMsg (rslt) as GetApplicationMember;
				Debug.Log ("msg result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnGetApplicationMember (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnGetApplicationMember (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Agree Apply-同意/拒绝入会申请.
		
		/// <summary>
		/// The bool is turned into 1 for agree and 0 for refuse because _agree is an int field. For
		/// example, Agree false sends _agree = 0.
		/// </summary>
		public void AgreeApplicationMember (long targetid, bool Agree)
		{
				AgreeApplicationMember msg = new AgreeApplicationMember ();	
				msg._targetid = targetid;
				msg._agree = Agree == true ? 1 : 0;
				_SendMsg (msg, _OnAgreeApplicationMember);
		}
		
		public void _OnAgreeApplicationMember (CWebServiceResult rslt)
		{
				AgreeApplicationMember msg = _ProcessReceiveMsg (rslt) as AgreeApplicationMember;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnAgreeApplicationMember (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnAgreeApplicationMember (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Get Gift Apply List-查询受赠申请成员列表.

		/// <summary>
		/// Request without parameters; the reply goes to OnGetApplicationGift.
		/// </summary>
		public void GetApplicationGift ()
		{
				GetApplicationGift msg = new GetApplicationGift ();		
				_SendMsg (msg, _OnGetApplicationGift);
		}
		
		public void _OnGetApplicationGift (CWebServiceResult rslt)
		{
				GetApplicationGift msg = _ProcessReceiveMsg (rslt) as GetApplicationGift;
				Debug.Log ("msg result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnGetApplicationGift (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnGetApplicationGift (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Get GiftInfo-受赠信息.

		/// <summary>
		/// giftid selects which gift's application details are fetched.
		/// </summary>
		public void GetApplicationGiftInfo (int giftid)
		{
				GetApplicationGiftInfo msg = new GetApplicationGiftInfo ();	
				msg._giftid = giftid;
				_SendMsg (msg, _OnGetApplicationGiftInfo);
		}
		
		public void _OnGetApplicationGiftInfo (CWebServiceResult rslt)
		{
				GetApplicationGiftInfo msg = _ProcessReceiveMsg (rslt) as GetApplicationGiftInfo;
				Debug.Log ("msg result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnGetApplicationGiftInfo (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnGetApplicationGiftInfo (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#endregion

		#region Guild Level-终极挑战.

		#region Get Damage Rank List-查询关卡伤害.

		/// <summary>
		/// The type is written as Game.getGuildLevelDamageList because this class has a method with
		/// the same name, which would otherwise hide the message type inside the class.
		/// </summary>
		public void getGuildLevelDamageList(int levelid)
		{
				Game.getGuildLevelDamageList msg = new Game.getGuildLevelDamageList ();	
				msg._levelid = levelid;
				_SendMsg (msg, _OngetGuildLevelDamageList);
		}
		
		/// <summary>
		/// Logs both _result and the raw resultJson before the standard routing.
		/// </summary>
		public void _OngetGuildLevelDamageList(CWebServiceResult rslt)
		{
				Game.getGuildLevelDamageList msg = _ProcessReceiveMsg(rslt) as Game.getGuildLevelDamageList;
				Debug.Log ("msg result:" + msg._result);
				Debug.Log ("msg json:" + msg.resultJson);
				if (msg.ErrorCode == ErrorCode.None)
				{ 
						Listener.OngetGuildLevelDamageList(msg);
				}
				else
				{
						if (HandleErrorByCallback) {
								Listener.OngetGuildLevelDamageList(msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Clear Level-终极挑战击杀BOSS.

		/// <summary>
		/// levelid names the cleared level and is sent as _levelid.
		/// </summary>
		public void setGuildLevelClear(int levelid)
		{
				setGuildLevelClear msg = new setGuildLevelClear ();	
				msg._levelid = levelid;
				_SendMsg (msg, _OnsetGuildLevelClear);
		}
		
		public void _OnsetGuildLevelClear(CWebServiceResult rslt)
		{
				setGuildLevelClear msg = _ProcessReceiveMsg(rslt) as setGuildLevelClear;
				if (msg.ErrorCode == ErrorCode.None)
				{ 
						Listener.OnsetGuildLevelClear(msg);
				}
				else
				{
						if (HandleErrorByCallback) {
								Listener.OnsetGuildLevelClear(msg);
						} else {
								HandleErrors (msg);
						}
				}
		}
		#endregion

		#region Guild Level Bind-开始公会任务.

		/// <summary>
		/// The Game. prefix is needed here too, because this class has a method named
		/// StartLevelGroup.
		/// </summary>
		public void StartLevelGroup (int groupid)
		{
				Game.StartLevelGroup msg = new Game.StartLevelGroup ();	
				msg._groupid = groupid;
				_SendMsg (msg, _OnStartLevelGroup);
		}
		
		public void _OnStartLevelGroup (CWebServiceResult rslt)
		{
				Game.StartLevelGroup msg = _ProcessReceiveMsg (rslt) as Game.StartLevelGroup;
				Debug.Log ("msg result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnStartLevelGroup (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnStartLevelGroup (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Guild Level Renew-重置挑战任务.
		
		/// <summary>
		/// groupid picks the level group to reset; the Game. prefix again avoids the clash with
		/// this method's name.
		/// </summary>
		public void ResetLevelGroup (int groupid)
		{
				Game.ResetLevelGroup msg = new Game.ResetLevelGroup ();	
				msg._groupid = groupid;
				_SendMsg (msg, _OnResetLevelGroup);
		}
		
		public void _OnResetLevelGroup (CWebServiceResult rslt)
		{
				Game.ResetLevelGroup msg = _ProcessReceiveMsg (rslt) as Game.ResetLevelGroup;
				Debug.Log ("msg result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnResetLevelGroup (msg);
				} else {
						if (HandleErrorByCallback) {
								Listener.OnResetLevelGroup (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion

		#region Get Level Data-挑战任务数据同步.

		/// <summary>
		/// Request without parameters whose reply refreshes the challenge dictionaries before the
		/// listener is told.
		/// </summary>
		public void GetLevelGroupData ()
		{
				Game.GetLevelGroupData msg = new Game.GetLevelGroupData ();		
				_SendMsg (msg, _OnGetLevelGroupData);
		}
	
		
		/// <summary>
		/// Parsing happens only when ErrorCode is None and _result is true. It runs before the
		/// listener so that OnGetLevelGroupData can read the refreshed dictionaries. In callback
		/// mode a failed reply reaches the listener only when _result is true, and it is not parsed
		/// then.
		/// </summary>
		public void _OnGetLevelGroupData (CWebServiceResult rslt)
		{
				Game.GetLevelGroupData msg = _ProcessReceiveMsg (rslt) as Game.GetLevelGroupData;
				Debug.Log ("msg result:" + msg._result);
				if (msg.ErrorCode == ErrorCode.None) {
						if (msg._result == true) {
								ParseGetLevelGroupData (msg);
								Listener.OnGetLevelGroupData (msg);
						} else {
									Listener.OnGetLevelGroupData (msg);
							}
				} else {
						if (HandleErrorByCallback) {
								if (msg._result == true) {
										Listener.OnGetLevelGroupData (msg);
								} else {
										HandleErrors (msg);
								}
						} else {
									HandleErrors (msg);
							}
				}
		}
		
		/// <summary>
		/// Rebuilds the client-side challenge state from the reply. This covers the guild activity
		/// point, challengeOpenDic (group id to open time), challengeTimeDic, and levelDataDic
		/// (group id to that group's list of LevelData).
		/// </summary>
		public void ParseGetLevelGroupData (WebMsg msg)
		{
				Debug.Log ("ParseGetLevelGroupData");
				Game.GetLevelGroupData _msg = msg as Game.GetLevelGroupData;

				// Repeats the caller's _result check so the method is guarded when called
				// directly. A false _result leaves all three dictionaries untouched.
				if (_msg._result == true) {
						JSONObject jsonObject = new JSONObject (_msg.resultJson);
						
						// guildactivitypoint is read through the JSON node's long value l and
						// stored on SelfData.GuildData.
						GameApp.Instance.SelfData.GuildData.ActivityPoint = jsonObject.GetField ("guildactivitypoint").l;
						Debug.Log("GulildActivityPoint:"+GameApp.Instance.SelfData.GuildData.ActivityPoint);

						JSONObject levelGroups = _msg._levleData;
						// All three dictionaries are cleared before filling, so each reply
						// replaces the earlier state instead of merging with it. The first two are
						// reached through GameApp.Instance.MsgHandler, while levelDataDic is this
						// instance's field.
						GameApp.Instance.MsgHandler.challengeOpenDic.Clear ();
						GameApp.Instance.MsgHandler.challengeTimeDic.Clear ();
						levelDataDic.Clear ();
						// Each entry of _levleData describes one level group with its groupid,
						// opentime, challengetime and leveldata.
						foreach (JSONObject timeJson in levelGroups.list) {
								string _groupid 	= timeJson.GetField ("groupid").ToString ();
								string _opentime 	= timeJson.GetField ("opentime").ToString ();
								// opentime is compared with the text null so that a JSON null is
								// not parsed. A repeated groupid would make Dictionary.Add throw,
								// so group ids must be unique within one reply.
								if (_opentime != "null") GameApp.Instance.MsgHandler.challengeOpenDic.Add (int.Parse (_groupid), long.Parse (_opentime));
								JSONObject _challengetime = timeJson.GetField ("challengetime");
								if (_challengetime.ToString () != "null") {
										// challengetime is a key/value object whose keys and
										// values are both parsed as ints. The ContainsKey guard
										// keeps the first value seen for a key, even across
										// groups: if one group has {"3":"5"} and a later one has
										// {"3":"7"}, challengeTimeDic[3] stays 5.
										foreach (KeyValuePair<string,string> pair in _challengetime.ToDictionary()) {
												if (!GameApp.Instance.MsgHandler.challengeTimeDic.ContainsKey (int.Parse (pair.Key))) {
														GameApp.Instance.MsgHandler.challengeTimeDic.Add (int.Parse (pair.Key), int.Parse (pair.Value));
												}
										}
								}

								JSONObject _leveldata = timeJson.GetField ("leveldata");
								// The starting values are replaced in every pass of the loop below
								// before they are used.
								string _message = string.Empty;
								int _startCount = 0;
								int _levelid = 0;
								long _locker = 0;
								long _lockTime = 0;
								List<long> _targetHp = new List<long> ();
								Dictionary<int,List<long>> _preTargethps = new Dictionary<int, List<long>> ();
								int _groupId = 0;
								List<LevelData> dataTemp = new List<LevelData> ();
								foreach (JSONObject dataJson in _leveldata.list) {
										_message 	= dataJson.GetField ("Message").ToString ();
										// Each field is read through ToString and then parsed, so
										// a missing or non-numeric StartCount, LevelID, Locker,
										// LockTime or GroupID throws and stops the whole parse.
										_startCount = int.Parse (dataJson.GetField ("StartCount").ToString ());
										_levelid 	= int.Parse (dataJson.GetField ("LevelID").ToString ());
										_locker 	= long.Parse (dataJson.GetField ("Locker").ToString ());
										_lockTime 	= long.Parse (dataJson.GetField ("LockTime").ToString ());
										_groupId 	= int.Parse (dataJson.GetField ("GroupID").ToString ());
										JSONObject _preTargethp = dataJson.GetField ("TargetHP");
										// TargetHP is a list of lists, and rounds are numbered
										// from 1 in list order. For example, [[100,200],[300]]
										// becomes {1:[100,200], 2:[300]}.
										int roundId = 1;
										_preTargethps.Clear ();
										foreach (JSONObject tHPJson in _preTargethp.list) {
												List<long> _hps = new List<long> ();
												foreach (JSONObject _hpJson in tHPJson.list) {
														_hps.Add (long.Parse (_hpJson.ToString ()));
														
												}
												if (!_preTargethps.ContainsKey (roundId)) {
														_preTargethps.Add (roundId, _hps);
												}
												roundId++;
										}
										// LevelData is built from this entry's parsed values plus
										// the round map.
										LevelData data = new LevelData (_message, _startCount, _levelid,
                                             _locker, _lockTime, _preTargethps, _groupId);		
										dataTemp.Add (data);
								}
								// The group's LevelData list is keyed by the groupid parsed from
								// the outer entry, so a repeated groupid also throws here.
								levelDataDic.Add (int.Parse (_groupid), dataTemp);
						}
				}
		}

		#endregion

		#endregion

		#region LeaveGuild-脱离公会.

		/// <summary>
		/// Request without parameters; the reply goes to OnLeaveGuild.
		/// </summary>
		public void LeaveGuild()
		{
				Game.LeaveGuild msg = new Game.LeaveGuild ();		
				_SendMsg (msg, _OnLeaveGuild);
		}
		
		/// <summary>
		/// Logs _result and resultJson, then applies the standard routing.
		/// </summary>
		public void _OnLeaveGuild(CWebServiceResult rslt)
		{
				Game.LeaveGuild msg = _ProcessReceiveMsg(rslt) as Game.LeaveGuild;
				Debug.Log ("msg result:" + msg._result);
				Debug.Log ("msg json:" + msg.resultJson);
				if (msg.ErrorCode == ErrorCode.None)
				{ 
						Listener.OnLeaveGuild(msg);
				}
				else
				{
						if (HandleErrorByCallback) {
								Listener.OnLeaveGuild(msg);
						} else {
								HandleErrors (msg);
						}
				}
		}
		#endregion
		#region PassGuildGift-工会传承.

		/// <summary>
		/// targetid is the receiving member and giftid the gift; both go out in one message.
		/// </summary>
		public void PassGuildGift(long targetid,int giftid)
		{
				Game.PassGuildGift msg = new Game.PassGuildGift ();	
				msg._giftid = giftid;
				msg._targetid = targetid;
				_SendMsg (msg, _OnPassGuildGift);
		}
		
		/// <summary>
		/// Logs _result, _error and ErrorCode separately; routing uses only ErrorCode and
		/// HandleErrorByCallback.
		/// </summary>
		public void _OnPassGuildGift(CWebServiceResult rslt)
		{
			
				Game.PassGuildGift msg = _ProcessReceiveMsg(rslt) as Game.PassGuildGift;
				Debug.Log ("msg result:" + msg._result);
				Debug.Log ("msg error:" + msg._error);
				Debug.Log ("msg.ErrorCode:" + msg.ErrorCode);
				if (msg.ErrorCode == ErrorCode.None)
				{ 
						Listener.OnPassGuildGift(msg);
				}
				else
				{
						if (HandleErrorByCallback) {
								Listener.OnPassGuildGift(msg);
						} else {
								HandleErrors (msg);
						}
				}

		}
		#endregion
		#region IsHaveGuild-是否存在工会
		/// <summary>
		/// Request without parameters; the reply goes to OnIsHaveGuild.
		/// </summary>
		public void IsHaveGuild()
		{
				Game.IsHaveGuild msg = new Game.IsHaveGuild ();		
				_SendMsg (msg, _OnIsHaveGuild);
		}
		
		public void _OnIsHaveGuild(CWebServiceResult rslt)
		{
				
				Game.IsHaveGuild msg = _ProcessReceiveMsg(rslt) as Game.IsHaveGuild;
				if (msg.ErrorCode == ErrorCode.None)
				{ 
						Listener.OnIsHaveGuild(msg);
				}
				else
				{
						if (HandleErrorByCallback) {
								Listener.OnIsHaveGuild(msg);
						} else {
								HandleErrors (msg);
						}
				}
				
		}

		#endregion
		#region GetGuildUnlockReward-得到解锁工会奖励
		/// <summary>
		/// id picks the unlock reward to claim and is sent as _id.
		/// </summary>
		public void GetSystemUnlockReward (int id)
		{
				GetSystemUnlockReward msg = new GetSystemUnlockReward ();
				msg._id = id;
				_SendMsg (msg, _OnGetSystemUnlockReward);
		}

		/// <summary>
		/// On success the listener runs first and the reward cards are then added to SelfData one
		/// by one, so code in OnGetSystemUnlockReward does not yet see them there. A null cards
		/// list skips the adding step, and error replies never add cards.
		/// </summary>
		public void _OnGetSystemUnlockReward (CWebServiceResult rslt)
		{
				GetSystemUnlockReward msg = _ProcessReceiveMsg (rslt) as GetSystemUnlockReward;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnGetSystemUnlockReward (msg);
						if (msg.cards != null) {
								foreach(var card in msg.cards){
										GameApp.Instance.SelfData.AddCard(card);
								}		
						}
				} else {
						if (HandleErrorByCallback) {
								Listener.OnGetSystemUnlockReward (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}

		#endregion
		#region GetGuildUnlockReward-购买解锁系统道具
		/// <summary>
		/// id and idx are sent as _id and _idx in a single purchase request.
		/// </summary>
		public void BuySystemUnlockItem (int id, int idx)
		{
				BuySystemUnlockItem msg = new BuySystemUnlockItem ();
				msg._id = id;
				msg._idx = idx;
				_SendMsg (msg, _OnBuySystemUnlockItem);
		}

		/// <summary>
		/// Follows the same order as the reward handler: the listener runs first, then each card in
		/// msg.cards is added to SelfData. Cards are added only when ErrorCode is None.
		/// </summary>
		public void _OnBuySystemUnlockItem (CWebServiceResult rslt)
		{
				BuySystemUnlockItem msg = _ProcessReceiveMsg (rslt) as BuySystemUnlockItem;
				if (msg.ErrorCode == ErrorCode.None) { 
						Listener.OnBuySystemUnlockItem (msg);
						foreach (var card in msg.cards) {
									GameApp.Instance.SelfData.AddCard(card);
							}
				} else {
						if (HandleErrorByCallback) {
								Listener.OnBuySystemUnlockItem (msg);
						} else {
								HandleErrors (msg);
						}
				}
		}
		#endregion
    #region RegisterFBID-注册FBID

    /// <summary>
    /// The id string is sent unchanged as _id; the reply goes to OnRegisterFBID.
    /// </summary>
    public void RegisterFBID(string id)
    {
		RegisterFBID msg = new RegisterFBID();
		msg._id = id;
		_SendMsg(msg, _OnRegisterFBID);
    }

    /// <summary>
    /// Standard routing: success or callback mode reaches OnRegisterFBID, otherwise HandleErrors.
    /// </summary>
    public void _OnRegisterFBID(WebService.CWebServiceResult rslt)
    {
		RegisterFBID msg = _ProcessReceiveMsg(rslt) as RegisterFBID;
		if (msg.ErrorCode == ErrorCode.None)
		{
			Listener.OnRegisterFBID(msg);
		}
		else
		{
			if (HandleErrorByCallback)
			{
				Listener.OnRegisterFBID(msg);
			}
			else
			{
				HandleErrors(msg);
			}
		}

    }
    #endregion
    #region CallFBFriend-呼叫FB好友
    /// <summary>
    /// The whole list of ids is placed on _id in a single message, not sent as one request per id.
    /// </summary>
    public void CallFBFriend(List<string> id)
    {
		CallFBFriend msg = new CallFBFriend();
		msg._id = id;
		_SendMsg(msg, _OnCallFBFriend);
    }

    /// <summary>
    /// Standard routing: success or callback mode reaches OnCallFBFriend, otherwise HandleErrors.
    /// </summary>
    public void _OnCallFBFriend(WebService.CWebServiceResult rslt)
    {
		CallFBFriend msg = _ProcessReceiveMsg(rslt) as CallFBFriend;
		if (msg.ErrorCode == ErrorCode.None)
		{
			Listener.OnCallFBFriend(msg);
		}
		else
		{
			if (HandleErrorByCallback)
			{
				Listener.OnCallFBFriend(msg);
			}
			else
			{
				HandleErrors(msg);
			}
		}
    }
    #endregion
    #region GetFBMainInviter-取得主促进
    /// <summary>
    /// Request without parameters whose reply is routed to _OnGetFBMainInviter.
    /// </summary>
    public void GetFBMainInviter()
    {
		GetFBMainInviter msg = new GetFBMainInviter();
		_SendMsg(msg, _OnGetFBMainInviter);
    }
    #endregion
}
