// Stands in for the portal's start-up services: invite codes at first entry and binding a guest account to a portal account.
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
				["HasInputCode"] = m_InvitedBy.ContainsKey(account.Id) ? 1 : 0, ["HasSendMail"] = 0,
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
