// Stands in for the portal's start-up services: invite codes at first entry and binding a guest account to a portal account;
// and the game server's log of the app leaving and resuming.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		const int GuestKind = 2;

		// invite codes entered: account -> the account whose code it entered (once an account)
		readonly Dictionary<long, long> m_InvitedBy = new Dictionary<long, long>();
		readonly Dictionary<long, DateTime> m_AccountCreated = new Dictionary<long, DateTime>();
		// binding: one-use tokens the binding web page takes, token -> account
		public readonly Dictionary<string, long> BindTokens = new Dictionary<string, long>();

		// login/getInviteCode: the invite state of the account whose code is CodeToGet
		JsonNode GetInviteCode(JsonObject data, Session session)
		{
			if (session == null)
				return Error(SessionError, "no session");
			Account account = m_AccountsById.Values.FirstOrDefault(a => a.InviteCode == Text(data, "CodeToGet"));
			if (account == null || account.Id != session.AccountId)
				return new JsonObject { ["result"] = false, ["msg"] = "no such code" };
			DateTime created;
			if (!m_AccountCreated.TryGetValue(account.Id, out created))
				m_AccountCreated[account.Id] = created = DateTime.Now;
			return new JsonObject
			{
				["result"] = true, ["msg"] = "",
				["CreatedTime"] = created.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
				["InvitePlayerCounts"] = m_InvitedBy.Values.Count(id => id == account.Id),
				["InvitePlayerRewardRecord"] = "", ["InvitationRewardRecord"] = "",
				["HasInputCode"] = HasInputCode(account.Id), ["HasSendMail"] = m_InviteMailSent.Contains(account.Id) ? 1 : 0,
			};
		}

		// login/checkInviteCode: the account (sid, code target_code) enters another account's code invite_code
		JsonNode CheckInviteCode(JsonObject data, Session session)
		{
			if (session == null)
				return Error(SessionError, "no session");
			Account inviter = m_AccountsById.Values.FirstOrDefault(a => a.InviteCode == Text(data, "invite_code"));
			if (inviter == null || inviter.Id == session.AccountId)
				return new JsonObject { ["result"] = false, ["msg"] = "invalid code" };
			if (m_InvitedBy.ContainsKey(session.AccountId))
				return new JsonObject { ["result"] = false, ["msg"] = "code already entered" };
			m_InvitedBy[session.AccountId] = inviter.Id;
			return new JsonObject { ["result"] = true, ["msg"] = "" };
		}

		// the "code entered" flag an account's client set (login/updateInviteCodeHasInputCode), over the code it entered
		readonly Dictionary<long, int> m_HasInputCode = new Dictionary<long, int>();
		// accounts whose invite mail was sent, accounts whose player reached the invite level
		readonly HashSet<long> m_InviteMailSent = new HashSet<long>();
		public readonly HashSet<long> InviteLevelComplete = new HashSet<long>();
		// sessions whose app is in the background (login/leavegamelog)
		readonly HashSet<string> m_Away = new HashSet<string>();

		int HasInputCode(long account)
		{
			int flag;
			return m_HasInputCode.TryGetValue(account, out flag) ? flag : m_InvitedBy.ContainsKey(account) ? 1 : 0;
		}

		// the account of the session, when code is its invite code
		Account OwnCode(Session session, string code)
		{
			Account account = FindAccount(session.AccountId);
			return account != null && account.InviteCode == code ? account : null;
		}

		[Route("login/updateInviteCodeHasInputCode")]
		JsonNode UpdateInviteCodeHasInputCode(JsonObject data, Player player, Session session)
		{
			Account account = OwnCode(session, Text(data, "CodeToUpdate"));
			if (account == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no such code" };
			m_HasInputCode[account.Id] = (int)Long(data, "InviteCodeHasInputCode");
			return new JsonObject { ["result"] = true, ["msg"] = "" };
		}

		[Route("login/updateInviteCodeInputLevelComplete")]
		JsonNode UpdateInviteCodeInputLevelComplete(JsonObject data, Player player, Session session)
		{
			if (Long(data, "UserID") != session.AccountId)
				return new JsonObject { ["result"] = false, ["msg"] = "not this account" };
			InviteLevelComplete.Add(session.AccountId);
			return new JsonObject { ["result"] = true, ["msg"] = "" };
		}

		// the invite mail (a promotion reward) was sent: once an account
		[Route("login/setICHasSendMail")]
		JsonNode SetICHasSendMail(JsonObject data, Player player, Session session)
		{
			Account account = OwnCode(session, Text(data, "CodeToUpdate"));
			if (account == null || !m_InviteMailSent.Add(account.Id))
				return new JsonObject { ["result"] = false, ["msg"] = account == null ? "no such code" : "already sent" };
			return new JsonObject { ["result"] = true, ["msg"] = "" };
		}

		// the app went to the background: the time online so far is counted and the count stops until it resumes
		[Route("login/leavegamelog")]
		JsonNode LeaveGameLog(JsonObject data, Player player, Session session)
		{
			if (m_Away.Add(session.Id))
				player.OnlineTotal += Now() - session.OnlineStart;
			return Ok();
		}

		[Route("login/resumeGameLog")]
		JsonNode ResumeGameLog(JsonObject data, Player player, Session session)
		{
			if (m_Away.Remove(session.Id))
				session.OnlineStart = Now();
			return Ok();
		}

		// An account that logged in from another device before (for a test: e.g. the friend whose invite code a new
		// player enters).
		public Account AddAccount(string username, int kind = GuestKind)
		{
			Account account = new Account { Id = m_NextAccountId++, Kind = kind, Username = username, Password = "" };
			account.InviteCode = "I" + account.Id.ToString(CultureInfo.InvariantCulture);
			m_Accounts[kind + ":" + username] = account;
			m_AccountsById[account.Id] = account;
			return account;
		}

		// The account whose invite code an account entered (0: none).
		public long InvitedBy(long accountId)
		{
			long id;
			return m_InvitedBy.TryGetValue(accountId, out id) ? id : 0;
		}

		// login/bindUser: a guest account gets a token for the binding page (data is its query); an account of the
		// portal is bound already
		[Route("login/bindUser")]
		JsonNode BindUser(JsonObject data, Player player, Session session)
		{
			Account account = FindAccount(session.AccountId);
			if (account == null || account.Kind != GuestKind)
				return new JsonObject { ["result"] = false, ["msg"] = "not a guest account" };
			string token = Guid.NewGuid().ToString("N");
			BindTokens[token] = account.Id;
			return new JsonObject { ["result"] = true, ["msg"] = "", ["data"] = "account_id=" + account.Id + "&token=" + token };
		}
	}
}
