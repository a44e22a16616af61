/*
 * Holds replay records of a fight, keyed by round, and the team line-ups behind them. RoundKey and
 * FightingTeamKey are mutable value holders that identify a fight by round number, type, player
 * and opponent IDs and a lock-time string. RoundKeyComparer, and FightingTeamKey's own Equals and
 * GetHashCode, make two separately built keys with the same values compare equal.
 * FightingRecordRound keeps per-frame actions and data in separate dictionaries for the player
 * side and the opponent side, along with speed changes and the round's end state, and can flatten
 * each dictionary to a "__"-separated string. FightingTeam holds both sides' names, cards, combat
 * and saint level values, set either by one constructor call or in steps: MakeTeamWOCard first,
 * then MakeTeamCard for each card, then MakeTeamRank.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.FightingRecord
{
    /// <summary>
    /// Identifies one recorded round and, unlike FightingTeamKey, also carries the pvp round
    /// number. The constructor and both SetRoundKey overloads overwrite every field together, so a
    /// key is changed only as a whole.
    /// </summary>
    public class RoundKey
    {
        private int _roundNumber;
        private int _roundType;
        private long _playerID;
        private long _opponentID;
        private int _pvpRoundNumber;
        /// <summary>
        /// Starts empty rather than null, so a default-constructed key can be compared and hashed
        /// by RoundKeyComparer.
        /// </summary>
        private string _lockTime = string.Empty;

        public RoundKey() { }
        public RoundKey(int round, int type, int pvpround, long playerID, long opponentID, string lockTime)
        {
            this._roundNumber = round;
            this._roundType = type;
            this._playerID = playerID;
			this._opponentID = opponentID;
            this._pvpRoundNumber = pvpround;
            this._lockTime = lockTime;
        }

		public int roundNumber{
			get{return this._roundNumber;}
		}
		public int roundType{
			get{return this._roundType;}
		}
		public long playerID{
	        get{return this._playerID;}
		}
		public long opponentID{
			get{return this._opponentID;}
		}
		public int pvpRoundNumber{
			get{return this._pvpRoundNumber;}
		}
		public string lockTime{
			get { return this._lockTime; }
		}

        /// <summary>
        /// Refills an existing key object instead of allocating a new one. The FightingRecordRound
        /// constructors depend on this, because their _roundKey already exists from its field
        /// initializer.
        /// </summary>
        public void SetRoundKey(int round, int type, int pvpround, long playerID, long opponentID, string lockTime)
        {
            this._roundNumber = round;
            this._roundType = type;
            this._playerID = playerID;
			this._opponentID = opponentID;
            this._pvpRoundNumber = pvpround;
            this._lockTime = lockTime;
        }
        /// <summary>
        /// Copies the six values one by one, so the two keys stay independent: changing the source
        /// later does not change this key. Throws if roundKey is null.
        /// </summary>
        public void SetRoundKey(RoundKey roundKey)
        {
            this._roundNumber = roundKey.roundNumber;
            this._roundType = roundKey.roundType;
            this._playerID = roundKey.playerID;
            this._opponentID = roundKey.opponentID;
            this._pvpRoundNumber = roundKey.pvpRoundNumber;
            this._lockTime = roundKey.lockTime;
        }
    }

    /// <summary>
    /// Compares RoundKey by value. RoundKey does not override Equals or GetHashCode, so without
    /// this comparer two keys would compare by reference.
    /// </summary>
    public class RoundKeyComparer : IEqualityComparer<RoundKey>
    {
        /// <summary>
        /// Two keys are equal only when all six values match. lockTime uses string equality, so a
        /// null lockTime and an empty one differ.
        /// </summary>
        public bool Equals(RoundKey x, RoundKey y)
        {
            return (x.roundNumber == y.roundNumber &&
                x.roundType == y.roundType &&
                x.pvpRoundNumber == y.pvpRoundNumber &&
                x.playerID == y.playerID &&
                x.opponentID == y.opponentID &&
				x.lockTime == y.lockTime);
        }
        /// <summary>
        /// Adds the six hashes, and int overflow wraps in the default unchecked context. An int's
        /// hash is its own value, so round 1 type 2 and round 2 type 1 give the same sum; Equals
        /// then tells such keys apart. Any change here must still give equal keys equal sums.
        /// </summary>
        public int GetHashCode(RoundKey x)
        {
            return x.roundNumber.GetHashCode() +
                x.roundType.GetHashCode() +
                x.pvpRoundNumber.GetHashCode() +
                x.playerID.GetHashCode() +
                x.opponentID.GetHashCode() +
				x.lockTime.GetHashCode();
        }
    }

    /** the class of fighting record each round
     * mainly store the action and data of each round
     */
    public class FightingRecordRound
    {
        /// <summary>
        /// The getter hands out this same instance, so a caller that changes it changes the round's
        /// key.
        /// </summary>
        private RoundKey _roundKey = new RoundKey();

        // the frame rate of this record
        private int _recordFrameRate = -1;

        /// <summary>
        /// Player-side actions keyed by frame number. Each frame holds one entry, and a later
        /// AddRecord for the same frame replaces the earlier one.
        /// </summary>
        private Dictionary<int, RecordAction> _recordAction = new Dictionary<int, RecordAction>();
        private Dictionary<int, RecordAction> _opponentRecordAction = new Dictionary<int, RecordAction>();

        /// <summary>
        /// Per-frame data snapshots, split by side in the same way as the action dictionaries.
        /// </summary>
        private Dictionary<int, RecordData> _recordData = new Dictionary<int, RecordData>();
        private Dictionary<int, RecordData> _opponentRecordData = new Dictionary<int, RecordData>();

        /// <summary>
        /// Maps a frame to the speed set at that frame. It is filled only through
        /// SetSpeedChangedFrame and emptied by ResetRecordRoundData.
        /// </summary>
        private Dictionary<int, float> _speedChangedAtFrame = new Dictionary<int, float>();


        // local variables, can be modified directly
        private int _lastFrame;

        /// <summary>
        /// Set together with lastFrame by SetVariable or SetFinalResult. ResetRecordRoundData
        /// leaves it unchanged.
        /// </summary>
        private bool _playerDead;

        public FightingRecordRound() { }
        /// <summary>
        /// Copies the given key's values into this round's own key instead of keeping the passed
        /// object.
        /// </summary>
        public FightingRecordRound(RoundKey roundKey)
        {
            this._roundKey.SetRoundKey(roundKey);
        }

        public FightingRecordRound(int round, int type, int pvpround, long playerID, long opponentID, string lockTime)
        {
            this.roundKey.SetRoundKey(round, type, pvpround, playerID, opponentID, lockTime);
        }

        public RoundKey roundKey{
            get { return this._roundKey; }
        }
        public int lastFrame{
            get { return this._lastFrame; }
        }
        public bool playerDead{
            get { return this._playerDead; }
        }
        public int recordFrameRate{
            get { return this._recordFrameRate; }
        }

        public Dictionary<int, RecordAction> recordAction
        {
            get { return this._recordAction; }
        }
        public Dictionary<int, RecordAction> opponentRecordAction
        {
            get { return this._opponentRecordAction; }
        }

        public Dictionary<int, RecordData> recordData
        {
            get { return this._recordData; }
        }
        public Dictionary<int, RecordData> opponentRecordData
        {
            get { return this._opponentRecordData; }
        }

        public Dictionary<int, float> speedChangedAtFrame
        {
            get { return this._speedChangedAtFrame; }
        }

        /// <summary>
        /// Uses Dictionary.Add, so a second call for the same frame throws ArgumentException
        /// instead of overwriting the way AddRecord does.
        /// </summary>
        public void SetSpeedChangedFrame(int frame, float speed)
        {
            this._speedChangedAtFrame.Add(frame, speed);
        }

        /// <summary>
        /// Sets the frame rate and the end state in one call. SetFinalResult sets only the end
        /// state, and SetRecordFrameRate only the rate.
        /// </summary>
        public void SetVariable(int frameRate, int lastFrame, bool playerDead)
        {
            this._recordFrameRate= frameRate;
            this._lastFrame = lastFrame;
            this._playerDead = playerDead;
        }

        public void SetFinalResult(int lastFrame, bool playerDead)
        {
            this._lastFrame = lastFrame;
            this._playerDead = playerDead;
        }

        /// <summary>
        /// Sets the record frame rate.
        /// </summary>
        /// <param name="frameRate">Frame rate.</param>
        public void SetRecordFrameRate(int frameRate)
        {
            this._recordFrameRate = frameRate;
        }

        /// <summary>
        /// Replaces all four record dictionaries with new dictionaries holding the given entries,
        /// so later adds or removes on the arguments do not reach this round. A null argument makes
        /// ToDictionary throw partway through, after the dictionaries before it have already been
        /// replaced.
        /// </summary>
        public void UpdateRecord(Dictionary<int, RecordAction> recordAction, Dictionary<int, RecordData> recordData, 
            Dictionary<int, RecordAction> opponentRecordAction, Dictionary<int, RecordData> opponentRecordData)
        {
            // Clearing first empties the old dictionary instance itself. Any reference taken
            // earlier from recordAction is therefore left empty instead of keeping the previous
            // frames, and the same holds for the other three below.
            _recordAction.Clear();
            _recordAction = recordAction.ToDictionary(k => k.Key, k => k.Value);
            _recordData.Clear();
            _recordData = recordData.ToDictionary(k => k.Key, k => k.Value);

            _opponentRecordAction.Clear();
            _opponentRecordAction = opponentRecordAction.ToDictionary(k => k.Key, k => k.Value);
            _opponentRecordData.Clear();
            _opponentRecordData = opponentRecordData.ToDictionary(k => k.Key, k => k.Value);
        }

        /// <summary>
        /// True for selfOrOpponent writes to the player-side actions and false to the opponent
        /// side. Either way an existing entry for keyframe is replaced, so the last write for a
        /// frame wins.
        /// </summary>
        public void AddRecord(bool selfOrOpponent, int keyframe, RecordAction entity)
        {
            if(selfOrOpponent)
            { // us
                if (!_recordAction.ContainsKey(keyframe))
                {
                    _recordAction.Add(keyframe, entity);
                }
                else
                {  // if there's already a same key, overwrite it.
                    _recordAction[keyframe] = entity;
                }
            }
            else
            { // enemy or whatever that is not us
                if (!_opponentRecordAction.ContainsKey(keyframe))
                {
                    _opponentRecordAction.Add(keyframe, entity);
                }
                else
                {  // if there's already a same key, overwrite it.
                    _opponentRecordAction[keyframe] = entity;
                }

            }
        }

        /// <summary>
        /// Follows the same rule as the action overload: isPlayer picks the side, and a repeated
        /// keyframe replaces the stored data.
        /// </summary>
        public void AddRecord(bool isPlayer, int keyframe, RecordData entity)
        {
            if (isPlayer)
            {
                if (this._recordData.ContainsKey(keyframe) == false)
                {
                    this._recordData.Add(keyframe, entity);
                }
                else
                {  // if there's already a same key, overwrite it.
                    this._recordData[keyframe] = entity;
                }
            }
            else
            {
                if (this._opponentRecordData.ContainsKey(keyframe) == false)
                {
                    this._opponentRecordData.Add(keyframe, entity);
                }
                else
                {  // if there's already a same key, overwrite it.
                    this._opponentRecordData[keyframe] = entity;
                }
            }
        }

        /// <summary>
        /// Empties the four record dictionaries and the speed changes and sets lastFrame to 0. The
        /// round key, the frame rate and playerDead are kept.
        /// </summary>
        public void ResetRecordRoundData()
        {
            this._recordAction.Clear();
            this._recordData.Clear();
            this._opponentRecordAction.Clear();
            this._opponentRecordData.Clear();
            this._lastFrame = 0;
            this._speedChangedAtFrame.Clear();
        }

        /// <summary>
        /// Appends each entry's saved string followed by "__", in the dictionary's enumeration
        /// order rather than sorted by frame. The result ends with a trailing "__" and is empty
        /// when there are no entries. The three print methods below build their strings the same
        /// way.
        /// </summary>
        public string printSelfData()
        {
            string str = string.Empty;
            foreach (int key in this._recordData.Keys)
            {
                str += this._recordData[key].ToSavedString();
                str += "__";
            }
            return str;
        }

        public string printSelfAction()
        {
            string str = string.Empty;
            foreach (int key in this._recordAction.Keys)
            {
                str += this._recordAction[key].ToSavedString();
                str += "__";
            }
            return str;
        }

        public string printOpponentAction()
        {
            string str = string.Empty;
            foreach (int key in this._opponentRecordAction.Keys)
            {
                str += this._opponentRecordAction[key].ToSavedString();
                str += "__";
            }
            return str;
        }

        public string printOpponentData()
        {
            string str = string.Empty;
            foreach (int key in this._opponentRecordData.Keys)
            {
                str += this._opponentRecordData[key].ToSavedString();
                str += "__";
            }
            return str;
        }

    }

    /// <summary>
    /// Identifies a fight for FightingTeam by round, type, player, opponent and lock time. It holds
    /// the same values as RoundKey without the pvp round number, and compares by value through its
    /// own Equals and GetHashCode.
    /// </summary>
    public class FightingTeamKey
    {
        private int _roundNumber;
        private int _roundType;
        private long _playerID;
        private long _opponentID;
        private string _lockTime = string.Empty;

        public FightingTeamKey() { }
        public FightingTeamKey(int round, int type, long playerID, long opponentID, string lockTime)
        {
            this._roundNumber = round;
            this._roundType = type;
            this._playerID = playerID;
            this._opponentID = opponentID;
            this._lockTime = lockTime;
        }

        public int roundNumber
        {
            get { return this._roundNumber; }
        }
        public int roundType
        {
            get { return this._roundType; }
        }
        public long playerID
        {
            get { return this._playerID; }
        }
        public long opponentID
        {
            get { return this._opponentID; }
        }
        public string lockTime
        {
            get { return this._lockTime; }
        }

        public void MakeTeamKey(int round, int type, long playerID, long opponentID, string lockTime)
        {
            this._roundNumber = round;
            this._roundType = type;
            this._playerID = playerID;
            this._opponentID = opponentID;
            this._lockTime = lockTime;
        }
        /// <summary>
        /// Reads the other key's private fields directly and copies the values, so the two keys
        /// stay independent.
        /// </summary>
        public void MakeTeamKey(FightingTeamKey key)
        {
            this._roundNumber = key._roundNumber;
            this._roundType = key._roundType;
            this._playerID = key._playerID;
            this._opponentID = key._opponentID;
            this._lockTime = key._lockTime;
        }

        /// <summary>
        /// Casts with as, so a null obj or one of another type becomes null and the field reads
        /// that follow throw. Otherwise it compares the five values, with lockTime compared by
        /// string equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            FightingTeamKey fightKey = obj as FightingTeamKey;
            return fightKey._roundNumber == this._roundNumber && 
                fightKey._roundType == this._roundType && 
                fightKey._playerID == this._playerID &&
                fightKey._opponentID == this._opponentID && 
                fightKey._lockTime == this._lockTime;
        }

        /// <summary>
        /// Builds the hash by reflection over the type's public properties, which here are the five
        /// read-only getters. It therefore covers the same values Equals compares, and equal keys
        /// get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            System.Reflection.PropertyInfo[] pis = this.GetType().GetProperties();
            int hashcode = 31;
            foreach (var pi in pis)
            {
                if (pi == null)
                {
                    continue;
                }
                var value = pi.GetValue(this, null);
                if (value != null)
                {
                    // Multiplication binds tighter than ^, so each step is (29 * hashcode) ^
                    // valueHash, and int overflow wraps. A null lockTime is skipped rather than
                    // hashed.
                    hashcode = 29 * hashcode ^ value.GetHashCode();
                }
            }
            return hashcode;
        }
    }

    /// <summary>
    /// Line-up of both sides of one fight: names, member and equipment cards, combat, saint level
    /// and rank values, plus one totem list.
    /// </summary>
    public class FightingTeam
    {
        /// <summary>
        /// Null after the parameterless constructor until the full constructor or MakeTeamWOCard
        /// assigns it. printTeam reads it.
        /// </summary>
        private FightingTeamKey _fightingTeamKey;

        private string _playerName = string.Empty;
        private List<Card> _playerMembers = new List<Card>();
        private List<Card> _playerEquipments = new List<Card>();
        private int _playerCombat;
        private int _playerSaintLevel;

        private string _opponentName = string.Empty;
        private List<Card> _opponentMembers = new List<Card>();
        private List<Card> _opponentEquipments = new List<Card>();
        private int _opponentCombat;
        private int _opponentSaintLevel;
        private int _playerRank;
        private int _opponentRank;

        private int _opponentScore;

        private List<Card> _allTotems = new List<Card>();

        public FightingTeam() { }

        /// <summary>
        /// Stores the card lists as given, not copies, so later changes the caller makes to them
        /// show through this team's getters. The ranks stay 0 until MakeTeamRank.
        /// </summary>
        public FightingTeam(int round, int pvpType, string locktime, long playerID, string playerName,
			List<Card> members, List<Card> equipments, int combat, int saintLevel,
			long opponentID, string opponentName, List<Card> opponentMembers, List<Card> opponentEquipments, int opponentCombat, int opponentSaintLevel, List<Card> allTotems)
        {
            this._fightingTeamKey = new FightingTeamKey(round, pvpType, playerID, opponentID, locktime);
            this._playerName = playerName;
            this._playerMembers = members;
            this._playerEquipments = equipments;
            this._playerCombat = combat;
            this._playerSaintLevel = saintLevel;
            this._opponentName = opponentName;
            this._opponentMembers = opponentMembers;
            this._opponentEquipments = opponentEquipments;
            this._opponentCombat = opponentCombat;
            this._opponentSaintLevel = opponentSaintLevel;
            this._allTotems = allTotems;
        }

		public FightingTeamKey fightingTeamKey{
			get { return this._fightingTeamKey;}
		}
        public string playerName
        {
            get { return this._playerName; }
        }
        public List<Card> playerMembers
        {
            get { return this._playerMembers; }
        }
        public List<Card> playerEquipments
        {
            get { return this._playerEquipments; }
        }
        public int playerCombat
        {
            get { return this._playerCombat; }
        }
        public int playerSaintLevel
        {
            get { return this._playerSaintLevel; }
        }
        public string opponentName
        {
            get { return this._opponentName; }
        }
        public List<Card> opponentMembers
        {
            get { return this._opponentMembers; }
        }
        public List<Card> opponentEquipments
        {
            get { return this._opponentEquipments; }
        }
        public int opponentCombat
        {
            get { return this._opponentCombat; }
        }
        public int opponentSaintLevel
        {
            get { return this._opponentSaintLevel; }
        }

	    public List<Card> allTotems{
		    get { return this._allTotems; }
	    }

        public int playerRank
        {
            get { return this._playerRank; }
        }

        public int opponentRank
        {
            get { return this._opponentRank; }
        }

        public int opponentScore
        {
            get { return this._opponentScore; }
        }

        /// <summary>
        /// First step of building a team without cards. It sets the key and the scalar values, and
        /// gives each side three empty member slots and nine empty equipment slots. allTotems and
        /// the ranks are left as they were.
        /// </summary>
        public void MakeTeamWOCard(int round, int pvpType, string locktime, long playerID, string playerName,
            int combat, int saintLevel,
            long opponentID, string opponentName, int opponentCombat, int opponentSaintLevel)
        {
            this._fightingTeamKey = new FightingTeamKey(round, pvpType, playerID, opponentID, locktime);
            this._playerName = playerName;
            this._playerCombat = combat;
            this._playerSaintLevel = saintLevel;
            this._opponentName = opponentName;
            this._opponentCombat = opponentCombat;
            this._opponentSaintLevel = opponentSaintLevel;

            // Filled with nulls so that MakeTeamCard can assign members at indices 0 to 2 without
            // growing the list.
            this._playerMembers = new List<Card>();
            for (int i = 0; i < 3; i++)
            {
                this._playerMembers.Add(null);
            }
            this._playerEquipments = new List<Card>();
            // Nine null equipment slots. printTeamMemberEquip reads indices 0 to 8, three for each
            // member.
            for (int i = 0; i < 9; i++)
            {
                this._playerEquipments.Add(null);
            }

            this._opponentMembers = new List<Card>();
            for (int i = 0; i < 3; i++)
            {
                this._opponentMembers.Add(null);
            }
            this._opponentEquipments = new List<Card>();
            for (int i = 0; i < 9; i++)
            {
                this._opponentEquipments.Add(null);
            }
        }

        /// <summary>
        /// cardList holds the expected member card IDs: the player branch reads indices 0 to 2 and
        /// the opponent branch reads 3 to 5. A master card goes into the slot whose ID matches, and
        /// a master card that matches none is dropped. A non-master card is appended after any
        /// existing entries, which includes the nine null slots from MakeTeamWOCard.
        /// </summary>
        public void MakeTeamCard(bool player, bool master, Card card, List<string> cardList)
        {
            if (player)
            {
                if (master)
                {
                    if (cardList[0] == card.ID)
                    {
                        this._playerMembers[0] = card;
                    }
                    else if (cardList[1] == card.ID)
                    {
                        this._playerMembers[1] = card;
                    }
                    else if (cardList[2] == card.ID)
                    {
                        this._playerMembers[2] = card;
                    }
                }
                else
                {
                    this._playerEquipments.Add(card);
                }
            }
            else
            {
                if (master)
                {
                    if (cardList[3] == card.ID)
                    {
                        this._opponentMembers[0] = card;
                    }
                    else if (cardList[4] == card.ID)
                    {
                        this._opponentMembers[1] = card;
                    }
                    else if (cardList[5] == card.ID)
                    {
                        this._opponentMembers[2] = card;
                    }
                }
                else
                {
                    this._opponentEquipments.Add(card);
                }
            }
        }

        /// <summary>
        /// The only place the ranks are set. Neither constructor nor MakeTeamWOCard assigns them.
        /// </summary>
        public void MakeTeamRank(int playerRank, int opponentRank)
        {
            this._playerRank = playerRank;
            this._opponentRank = opponentRank;
        }

        /// <summary>
        /// Reports the number of members, equipment and totems rather than their contents. The team
        /// key must be set first, or reading it throws.
        /// </summary>
        public string printTeam()
        {
            string str = string.Format("round:{0}, pvpType:{1}, lockTime:{2}, playerID:{3}, playerName:{4}, members:{5}, equipmentCount:{6}, combat:{7}, saint:{8}, opponentID:{9}, opponentName:{10}, opponentMembers:{11}, equipmentCount:{12}, opponentCombat:{13}, oppSaint:{14}, allTotems:{15}",
                this._fightingTeamKey.roundNumber, this._fightingTeamKey.roundType, this._fightingTeamKey.lockTime.ToString(), this._fightingTeamKey.playerID, this._playerName, this._playerMembers.Count, this._playerEquipments.Count, this._playerCombat, this._playerSaintLevel,
                this._fightingTeamKey.opponentID, this._opponentName, this._opponentMembers.Count, this._opponentEquipments.Count, this._opponentCombat, this._opponentSaintLevel, this._allTotems.Count);

            return str;
        }

        /// <summary>
        /// Pairs member i with equipments 3i to 3i+2 on each side; for example, member1 goes with
        /// equipments 3, 4 and 5. Each side needs three members and nine equipments with none null,
        /// because every ID and Info.Name is read directly.
        /// </summary>
        public string printTeamMemberEquip()
        {
            string str = string.Format("member0:{0} has equip:{1},{2},{3}; member1:{4} has equip:{5},{6},{7}; member2:{8} has equip:{9},{10},{11}; OPPmember0:{12} has equip:{13},{14},{15}; OPPmember1:{16} has equip:{17},{18},{19}; OPPmember2:{20} has equip:{21},{22},{23};",
                this._playerMembers[0].ID, this._playerEquipments[0].Info.Name, this._playerEquipments[1].Info.Name, this._playerEquipments[2].Info.Name,
                this._playerMembers[1].ID, this._playerEquipments[3].Info.Name, this._playerEquipments[4].Info.Name, this._playerEquipments[5].Info.Name,
                this._playerMembers[2].ID, this._playerEquipments[6].Info.Name, this._playerEquipments[7].Info.Name, this._playerEquipments[8].Info.Name,
                this._opponentMembers[0].ID, this._opponentEquipments[0].Info.Name, this._opponentEquipments[1].Info.Name, this._opponentEquipments[2].Info.Name,
                this._opponentMembers[1].ID, this._opponentEquipments[3].Info.Name, this._opponentEquipments[4].Info.Name, this._opponentEquipments[5].Info.Name,
                this._opponentMembers[2].ID, this._opponentEquipments[6].Info.Name, this._opponentEquipments[7].Info.Name, this._opponentEquipments[8].Info.Name);
            return str;
        }
    }

}
