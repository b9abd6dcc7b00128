using UnityEngine;
using System;
using System.Collections.Generic;

namespace TexasHoldEmPoker
{
    /// <summary>
    /// 玩家
    /// </summary>
    public class Player
    {
        
		/// <summary>
		/// Values for state; nothing shown here changes state except the internal setter.
		/// </summary>
		public const int NONE = 0;
		public const int WAITING = 1;
		public const int PLAYING = 2;
		/// <summary>
		/// The names Core uses for state. STATE_OUT is set by removePlayer; it must differ from
		/// PLAYING, since the table skips a seat whose state is not PLAYING (2).
		/// </summary>
		public const int STATE_WATING = WAITING;
		public const int STATE_PLAY = PLAYING;
		public const int STATE_OUT = 3;
		/// <summary>
		/// Bits of the decision mask Core builds; askDecision decodes it by the DecisionType values.
		/// </summary>
		public const int PDECISION_BET = (int)DecisionType.Bet;
		public const int PDECISION_CALL = (int)DecisionType.Call;
		public const int PDECISION_RAISE = (int)DecisionType.Raise;
		public const int PDECISION_ALLIN = (int)DecisionType.AllIn;
		public const int PDECISION_CHECK = (int)DecisionType.Check;
		public const int PDECISION_FOLD = (int)DecisionType.Fold;
		private Player()
		{
			this.handCards = new Card[2];
			this.winAddition = 0;
			this.playerState = Player.NONE;
		}
		/// <summary>
		/// When sensitiveData is null, chips and round bet are kept in the private fields;
		/// otherwise the fields stay unused and every access goes through the store.
		/// </summary>
		public static Player Create(IBehaviour behaviour, ISensitiveData sensitiveData = null)
		{
			return new Player {
				_behaviour = behaviour,
				sensitiveData = sensitiveData,
			};
		}

		//////////////////////////////////////////////////////////////
		/////////////////////玩家行为///////////////////////////////////
		//////////////////////////////////////////////////////////////
		/// <summary>
		/// 玩家执行的决定
		/// </summary>
		public class Decision
		{
			public DecisionType type;
			public long money;
			public Decision()
			{
			}
			public Decision(DecisionType type, long money)
			{
				this.type = type;
				this.money = money;
			}
		}

		/// <summary>
		/// 玩家行为
		/// </summary>
		public enum DecisionType
		{
			/// <summary>
			/// 未决定
			/// </summary>
			None = 0,

			/// <summary>
			/// 下注
			/// </summary>
			Bet = 2,

			/// <summary>
			/// 跟注
			/// </summary>
			Call = 4,

			/// <summary>
			/// 加注
			/// </summary>
			Raise = 8,

			/// <summary>
			/// 全押
			/// </summary>
			AllIn = 16,

			/// <summary>
			/// 过牌
			/// </summary>
			Check = 32,

			/// <summary>
			/// 弃牌
			/// </summary>
			Fold = 64,
		}

		/// <summary>
		/// 玩家行为接口
		/// </summary>
		public interface IBehaviour
		{
			Decision MakeDecision(
				DecisionType[] possibleDecisions,
				Core core,
				Player player);
		}

		//////////////////////////////////////////////////////////////
		////////////////////////属性//////////////////////////////////
		//////////////////////////////////////////////////////////////

		/// <summary>
		/// 玩家行为
		/// </summary>
		IBehaviour _behaviour;
		public IBehaviour behaviour
		{
			set
			{
				_behaviour = value;
			}
			get
			{
				return _behaviour;
			}
		}
		
		/// <summary>
		/// Both tags are shared by any store passed in, so one store instance should serve only one
		/// player.
		/// </summary>
		const string TAG_GAME_MONEY = "THPGameMoney";
		const string TAG_ROUND_BET = "THPRoundBet";
		ISensitiveData sensitiveData;
		/// <summary>
		/// 上一次决策
		/// </summary>
		DecisionType lastDecision;

		object _extraData;

		/// <summary>
		/// 玩家相关的数据
		/// </summary>
		public object extraData {
			set {
				_extraData = value;
			}

			get {
				return _extraData;
			}
		}


		long _gameMoney;
		/// <summary>
		/// 玩家的筹码
		/// </summary>
		public long gameMoney
		{
			get
			{
				// The store and the field are never synced; swapping sensitiveData mid-game would
				// lose the value held in the other one.
				return sensitiveData == null ? _gameMoney : sensitiveData.GetLong(TAG_GAME_MONEY);
			}
			internal set
			{
				if (sensitiveData != null)
					sensitiveData.SetLong(TAG_GAME_MONEY, value);
				else
					_gameMoney = value;
			}
		}
		long _roundBet;

		/// <summary>
		/// 当前轮已经下的注
		/// </summary>
		public long roundBet
		{
			get
			{
				return sensitiveData == null ? _roundBet : sensitiveData.GetLong(TAG_ROUND_BET);
			}
			internal set
			{
				if (sensitiveData != null)
					sensitiveData.SetLong(TAG_ROUND_BET, value);
				else
					_roundBet = value;
			}
		}
		//////////////////////////////////////////////////////////////
		
		/// <summary>
		/// 玩家手上的牌
		/// </summary>
		internal Card[] handCards;

		/// <summary>
		/// 当前状态
		/// </summary>
		int playerState;

		/// <summary>
		/// 最后的赢牌
		/// </summary>
		internal Card.CardSet resultSet;

		/// <summary>
		/// 胜利额外奖励
		/// </summary>
		float winAddition;

		/// <summary>
		/// 虚张等级
		/// </summary>
		internal float deceive;

		/// <summary>
		/// 核心部分
		/// </summary>
		internal Core core;


		/// <summary>
		/// 获得玩家现在的手牌
		/// </summary>
		/// <returns></returns>
		public Card[] getCards()
		{
			return this.handCards;
		}

		/// <summary>
		/// 获得这一轮的决定
		/// </summary>
		/// <returns></returns>
		public DecisionType getLastDecision()
		{
			return this.lastDecision;
		}

		/// <summary>
		/// 玩家的状态（目前未启用）
		/// </summary>
		public int state
		{
			get
			{
				return playerState;
			}
			internal set
			{
				playerState = value;
			}
		}

		/// <summary>
		/// 获得玩家的赢牌
		/// </summary>
		/// <returns></returns>
		public Card.CardSet getResultSet()
		{
			return resultSet;
		}

		/// <summary>
		/// 获得玩家的赢牌额外奖励
		/// </summary>
		/// <returns></returns>
		public float getWinAddition()
		{
			return winAddition;
		}

		/// <summary>
		/// 设置玩家的赢牌额外奖励
		/// </summary>
		/// <param name="addition"></param>
		public void setWinAddition(float addition)
		{
			this.winAddition = addition;
		}

		
		/////////////////////内部方法///////////////////////////////

		/// <summary>
		/// 检测玩家的决策是否在规定的决策中
		/// </summary>
		/// <param name="decision"></param>
		/// <param name="possibles"></param>
		/// <returns></returns>
		public static bool ContainsDecision(DecisionType decision, DecisionType[] possibles)
		{
			for (int i = 0; i < possibles.Length; i++)
			{
				if (decision == possibles[i])
					return true;
			}
			return false;
		}

		/// <summary>
		/// 开始游戏时，发给玩家牌
		/// </summary>
		/// <param name="cards"></param>
		internal void dealCards(Card[] cards)
		{
			// Only the first two entries are copied; the array passed in must hold at least two
			// cards.
			this.handCards[0] = cards[0];
			this.handCards[1] = cards[1];
		}

		/// <summary>
		/// 游戏结束后，将玩家的牌重置
		/// </summary>
		internal void resetCards()
		{
			this.handCards[0] = null;
			this.handCards[1] = null;
			// resultSet is cleared with the cards so a finished hand's result is not shown in the
			// next game.
			this.resultSet = null;
		}

		/// <summary>
		/// 请求玩家做出决定，由核心部分调用
		/// </summary>
		/// <param name="possibleDecisions"></param>
		/// <returns></returns>
		internal Decision askDecision(Core core, int possibleDecisions)
		{
			if (this._behaviour == null)
			{
				core.warning("Player has no IBehaviour, askDecision() will never do anything.");
				// Returning null makes the request look the same as an invalid decision to the
				// caller.
				return null;
			}
			Decision decision = this._behaviour.MakeDecision(bitsToArray(possibleDecisions), core, this);
			// The behaviour gets the mask as an array, but its answer is checked against the mask
			// itself; any type outside it, or a null answer, is rejected with null.
			if (decision != null && containsDecision(decision.type, possibleDecisions))
			{
				var rule = core.getRule();
				long betMin = rule.GetOneBetMin();
				long betMax = rule.GetOneBetMax();

				// Clamping runs before the all-in test, so raising a small bet up to the minimum
				// can itself turn it into AllIn.
				if (decision.type == DecisionType.Bet)
				{
					if (decision.money < betMin)
						decision.money = betMin;
					// A betMax of zero or less means no upper cap.
					if (betMax > 0 && decision.money > betMax)
						decision.money = betMax;
					if (decision.money >= this.gameMoney)
						decision.type = DecisionType.AllIn;
				}
				else if (decision.type == DecisionType.Raise)
				{
					if (decision.money < betMin)
						decision.money = betMin;
					if (betMax > 0 && decision.money > betMax)
						decision.money = betMax;
					// Raise money is counted above the call; chips left after calling are
					// gameMoney + roundBet - currentBet. With 100 chips, 20 in, and a current bet
					// of 50 that is 70, so a raise of 70 or more becomes AllIn.
					if ((decision.money) >= this.gameMoney + this.roundBet - core.currentBet)
						decision.type = DecisionType.AllIn;
				}
				// Only accepted decisions are recorded, after any change to AllIn.
				lastDecision = decision.type;
				return decision;
			}
			return null;
		}

		/// <summary>
		/// 清除玩家上一次决定
		/// </summary>
		internal void resetDecision()
		{
			this.lastDecision = DecisionType.None;
		}

		/// <summary>
		/// 检测决定是否包含在其他决定中
		/// </summary>
		/// <param name="decision"></param>
		/// <param name="possibles"></param>
		/// <returns></returns>
		internal static bool containsDecision(DecisionType decision, DecisionType[] possibles)
		{
			return containsDecision(decision, arrayToBits(possibles));
		}


		/// <summary>
		/// 检测决定是否包含在二进制决定中
		/// </summary>
		/// <param name="decision"></param>
		/// <param name="possibles"></param>
		/// <returns></returns>
		internal static bool containsDecision(DecisionType decision, int possibles)
		{
			return containsDecision((int)decision, possibles);
		}

		/// <summary>
		/// 检测决定是否包含在二进制决定中
		/// </summary>
		/// <param name="decision"></param>
		/// <param name="possibles"></param>
		/// <returns></returns>
		internal static bool containsDecision(int decision, int possibles)
		{
			// True when every bit of decision is set in possibles; None (0) decides nothing and
			// never matches.
			return decision != 0 && (possibles & decision) == decision;
		}
		
		/// <summary>
		/// 设置玩家的上一次决策
		/// </summary>
		/// <param name="decision"></param>
		internal void setLastDecision(DecisionType decision)
		{
			this.lastDecision = decision;
		}

		/// <summary>
		/// 工具函数，将二进制的决策转换为数组
		/// </summary>
		/// <param name="bits"></param>
		/// <returns></returns>
		internal static DecisionType[] bitsToArray(int bits)
		{
			List<DecisionType> arr = new List<DecisionType>();

			foreach (DecisionType value in Enum.GetValues(typeof(DecisionType)))
			{
				// None is skipped because a zero value would pass the mask test for any bits.
				if (value != DecisionType.None && (bits & (int)value) == (int)value)
				{
					arr.Add(value);
				}
			}

			return arr.ToArray();
		}

		/// <summary>
		/// 工具函数，将二进数组转换为二进制
		/// </summary>
		/// <param name="decisions"></param>
		/// <returns></returns>
		internal static int arrayToBits(DecisionType[] decisions)
		{
			int bits = 0;

			foreach (DecisionType value in decisions)
			{
				// Adding works like OR only while values are distinct; a duplicate carries into
				// another flag, e.g. Call twice gives 8, which is Raise.
				bits += (int)value;
			}

			return bits;
		}
        
    }
}
