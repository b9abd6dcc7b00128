/*
 * Ranks poker hands. A Card holds a suit and a number as small integers. CheckSet sorts a group of
 * cards in place by number, then tries each Find method from the strongest hand type down and
 * returns the first match as a CardSet of a type and five cards. Each Find method lays its five
 * cards out in a fixed order, with the set first and kickers after, and CardSet.Compare reads
 * those exact positions when two hands share a type. Several Find methods assume the array is
 * already sorted ascending and that CheckSet has ruled out the stronger types.
 */
using System.Collections.Generic;
using System.Linq;

namespace TexasHoldEmPoker
{   
    // 牌类, 一张牌, 一张牌有一个花色和一个数字
    public class Card
    {        
        /// <summary>
        /// Suit codes 0 to 3, which debugInfo turns into names; the flush searches only test them
        /// for equality.
        /// </summary>
        public const int SPADE    = 0;
        public const int HEART    = 1;
        public const int DIAMOND  = 2;
        public const int CLUB     = 3;
        /// <summary>
        /// Card values run from 0 for a 2 up to 12 for an ace with no gaps, so the straight
        /// searches can find the next card by adding 1 and every comparison can use plain
        /// greater-than.
        /// </summary>
        public const int NUM_2    = 0;
        public const int NUM_3    = 1;
        public const int NUM_4    = 2;
        public const int NUM_5    = 3;
        public const int NUM_6    = 4;
        public const int NUM_7    = 5;
        public const int NUM_8    = 6;
        public const int NUM_9    = 7;
        public const int NUM_10   = 8;
        public const int NUM_J    = 9;
        public const int NUM_Q    = 10;
        public const int NUM_K    = 11;
        public const int NUM_A    = 12;
        /// <summary>
        /// Hand types ordered so a larger value is a stronger hand; Compare decides on these values
        /// first. SET_COUNT equals the number of types, 10.
        /// </summary>
        public const int SET_HIGH = 0;
        public const int SET_PAIR = 1;
        public const int SET_TWO_PAIR = 2;
        public const int SET_THREE_KIND = 3;
        public const int SET_STRAIGHT = 4;
        public const int SET_FLUSH = 5;
        public const int SET_FULL_HOUSE = 6;
        public const int SET_FOUR_KIND = 7;
        public const int SET_STRAIGHT_FLUSH = 8;
        public const int SET_ROYAL_STRAIGHT_FLUSH = 9;
        public const int SET_COUNT = 10;

        /// <summary>
        /// Set only through Create and never changed afterwards.
        /// </summary>
        private int _flower;
        private int _number;

        /// <summary>
        /// Private so that instances come only from Create.
        /// </summary>
        private Card() {}

        /// <summary>
        /// Values are stored as given with no range check; a suit or number outside the constants
        /// above is kept and simply adds nothing to debugInfo.
        /// </summary>
        public static Card Create(int flower, int number)
        {
            return new Card() { _flower = flower, _number = number };
        }

        // 当前牌的花色
        public int flower { get { return _flower; } }
        // 当前牌的数值
        public int number { get { return _number; } }
        // debug info
        public string debugInfo
        {
            get
            {
                string result = string.Empty;
                // Builds "suit-value" text, for example HEART with NUM_Q gives "Heart-Q"; an
                // unknown suit or value leaves that part out.
                switch (flower)
                {
                    case SPADE:
                        result += "Spade-";
                        break;
                    case HEART:
                        result += "Heart-";
                        break;
                    case DIAMOND:
                        result += "Diamond-";
                        break;
                    case CLUB:
                        result += "Club-";
                        break;
                }

                switch (number)
                {
                    case NUM_A:
                        result += "A";
                        break;
                    case NUM_2:
                        result += "2";
                        break;

                    case NUM_3:
                        result += "3";
                        break;

                    case NUM_4:
                        result += "4";
                        break;

                    case NUM_5:
                        result += "5";
                        break;

                    case NUM_6:
                        result += "6";
                        break;

                    case NUM_7:
                        result += "7";
                        break;

                    case NUM_8:
                        result += "8";
                        break;

                    case NUM_9:
                        result += "9";
                        break;

                    case NUM_10:
                        result += "10";
                        break;

                    case NUM_J:
                        result += "J";
                        break;

                    case NUM_Q:
                        result += "Q";
                        break;

                    case NUM_K:
                        result += "K";
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// A ranked hand as produced by CheckSet, which two hands can be compared with.
        /// </summary>
        public class CardSet
        {
            /// <summary>
            /// One of the SET_ constants.
            /// </summary>
            public int type;
            /// <summary>
            /// Five cards in the layout chosen by the Find method that built the set; Compare reads
            /// fixed indexes, so any change to a layout must be matched there.
            /// </summary>
            public Card[] cards;

            // Compare's results as Core reads them: FIRST when the other hand wins, BOTH on a tie.
            public const int FIRST = 1;
            public const int BOTH = 2;

            public CardSet() {}

            /**
             * 和另外一手牌对比,如果赢了返回0, 如果输了返回1，如果平局返回2
             */
            public int Compare(CardSet other)
            {
                // Type decides first; returns 0 when this hand wins, 1 when the other wins, 2 on a
                // tie.
                if (this.type > other.type) { return 0; }
                else if (this.type < other.type) { return 1; }

                switch (this.type)
                {
                    // The run's top card sits last, so that card alone decides; the A to 5 wheel
                    // ends on its 5 (value 3), so it loses to 2 to 6 (value 4).
                    case SET_STRAIGHT_FLUSH:
                        if(this.cards[this.cards.Length - 1].number > other.cards[other.cards.Length - 1].number) { return 0; }
                        else if (this.cards[this.cards.Length - 1].number < other.cards[other.cards.Length - 1].number) { return 1; }
                        else { return 2; }
                    // Index 0 holds the rank of the four, index 4 the kicker.
                    case SET_FOUR_KIND:
                        if (this.cards[0].number > other.cards[0].number) { return 0; }
                        else if (this.cards[0].number < other.cards[0].number) { return 1; }
                        else if (this.cards[4].number > other.cards[4].number) { return 0; }
                        else if (this.cards[4].number < other.cards[4].number) { return 1; }
                        else { return 2; }
                    // Index 0 holds the rank of the three, index 3 the rank of the pair; for
                    // example three 9s with two 5s beats three 8s with two Ks on index 0.
                    case SET_FULL_HOUSE:
                        if (this.cards[0].number > other.cards[0].number) { return 0; }
                        else if (this.cards[0].number < other.cards[0].number) { return 1; }
                        else if (this.cards[3].number > other.cards[3].number) { return 0; }
                        else if (this.cards[3].number < other.cards[3].number) { return 1; }
                        else { return 2; }
                    // Flush cards are stored ascending, so walking from the end compares the
                    // highest cards first.
                    case SET_FLUSH:
                        for(int i=this.cards.Length -1; i>=0; i--)
                        {
                            if (this.cards[i].number > other.cards[i].number) { return 0; }
                            else if (this.cards[i].number < other.cards[i].number) { return 1; }
                        }
                        return 2;
                    // Decided by the top card of the run, as for the straight flush.
                    case SET_STRAIGHT:
                        if (this.cards[this.cards.Length-1].number > other.cards[other.cards.Length - 1].number) { return 0; }
                        else if (this.cards[this.cards.Length - 1].number < other.cards[other.cards.Length - 1].number) { return 1; }
                        else { return 2; }
                    // Index 0 holds the rank of the three; indexes 3 and 4 hold the two kickers,
                    // highest first.
                    case SET_THREE_KIND:
                        if (this.cards[0].number > other.cards[0].number) { return 0; }
                        else if (this.cards[0].number < other.cards[0].number) { return 1; }
                        else if (this.cards[3].number > other.cards[3].number) { return 0; }
                        else if (this.cards[3].number < other.cards[3].number) { return 1; }
                        else if (this.cards[4].number > other.cards[4].number) { return 0; }
                        else if (this.cards[4].number < other.cards[4].number) { return 1; }
                        else { return 2; }
                    // Index 2 holds the higher pair, index 0 the lower pair, index 4 the kicker;
                    // for example Js and 3s beats 10s and 9s because the higher pair is checked
                    // before the lower.
                    case SET_TWO_PAIR:
                        if (this.cards[2].number > other.cards[2].number) { return 0; }
                        else if (this.cards[2].number < other.cards[2].number) { return 1; }
                        else if (this.cards[0].number > other.cards[0].number) { return 0; }
                        else if (this.cards[0].number < other.cards[0].number) { return 1; }
                        else if (this.cards[4].number > other.cards[4].number) { return 0; }
                        else if (this.cards[4].number < other.cards[4].number) { return 1; }
                        else { return 2; }
                    // Index 0 holds the pair rank; indexes 2 to 4 hold the kickers in descending
                    // order, compared in that order.
                    case SET_PAIR:
                        if (this.cards[0].number > other.cards[0].number) { return 0; }
                        else if (this.cards[0].number < other.cards[0].number) { return 1; }
                        else 
                        {
                            for(int i = 2; i < this.cards.Length; i++)
                            {
                                if (this.cards[i].number > other.cards[i].number) { return 0; }
                                else if (this.cards[i].number < other.cards[i].number) { return 1; }
                            }
                        }
                        return 2;
                    // High-card sets are stored highest first, so index 0 decides first.
                    case SET_HIGH:
                        for (int i = 0; i < this.cards.Length; i++)
                        {
                            if (this.cards[i].number > other.cards[i].number) { return 0; }
                            else if (this.cards[i].number < other.cards[i].number) { return 1; }
                        }
                        return 2;
                    // The royal straight flush has no case here, so two of them always tie.
                    default:
                        return 2;
                }
            }
        }

        /*
         * 把几张牌组合成一手牌
         * 返回5张牌和牌的类型, 牌可以比较大小, 不是枚举而是类, 因为枚举只能想到5张牌同花的大小, 不同花的牌比较大小不好定义枚举, 定义成一个类方便操作, 有专门的比较方法
         */
        public static CardSet CheckSet(Card[] cards)
        {
            // Null or empty input gives null instead of a hand.
            if (cards == null || cards.Length == 0) { return null; }

            // Reorders the caller's array; every Find method depends on this ascending order.
            SortSmallToBig(cards);

            CardSet result;
            // Checks run strongest first, and the order matters. The royal check must come before
            // FindStraightFlush, which would also match 10 to A. FindPair takes the lowest pair
            // and FindThreeKing the lowest three, which is right only because two pair and full
            // house were tested earlier.
            result = FindRoyalStraightFlush(cards);
            if (result != null) { return result; }

            result = FindStraightFlush(cards);
            if (result != null) { return result; }

            result = FindFourKing(cards);
            if (result != null) { return result; }

            result = FindFullHouse(cards);
            if (result != null) { return result; }

            result = FindFlush(cards);
            if (result != null) { return result; }

            result = FindStraight(cards);
            if (result != null) { return result; }

            result = FindThreeKing(cards);
            if (result != null) { return result; }

            result = FindTwoPair(cards);
            if (result != null) { return result; }

            result = FindPair(cards);
            if (result != null) { return result; }

            CardSet normalType = new CardSet();
            normalType.type = SET_HIGH;
            // Takes the five highest cards, highest first; this branch reads five cards back from
            // the end, so the input must hold at least five.
            normalType.cards = new Card[5];
            for(int i=0; i<normalType.cards.Length;i++)
            {
                normalType.cards[i] = cards[cards.Length - 1 - i];
            }

            return normalType;
        }
        
        /// <summary>
        /// Bubble sort on number only, running Length-1 full passes; it swaps only on strictly
        /// greater, so equal numbers keep their input order and suit plays no part.
        /// </summary>
        internal static void SortSmallToBig(Card[] cards)
        {
            for (int i = 0; i <cards.Length-1;i++)
            {
                for (int j = 0; j < cards.Length-1; j++)
                {
                    if (cards[j].number > cards[j+1].number)
                    {
                        Card temp = cards[j];
                        cards[j] = cards[j+1];
                        cards[j+1] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first adjacent equal pair, the lowest pair in the sorted array, and fills
        /// kickers into indexes 2 to 4; slots stay null if too few other cards exist.
        /// </summary>
        internal static CardSet FindPair(Card[] cards)
        {
            CardSet result = null;

            for(int i=0; i< cards.Length -1; i++)
            {
                if(cards[i].number == cards[i + 1].number)
                {
                    result = new CardSet();
                    result.type = SET_PAIR;
                    result.cards = new Card[] { cards[i], cards[i + 1], null, null, null };
                    break;
                }                
            }

            if (result != null)
            {
                // Each kicker loop scans from the top down and skips every number already used, so
                // the three kickers come out distinct and descending.
                for(int i = cards.Length-1; i >=0; i--)
                {
                    if (cards[i].number == result.cards[0].number) continue;
                    result.cards[2] = cards[i];
                    break;
                }

                for (int i = cards.Length-1; i >= 0; i--)
                {
                    if (cards[i].number == result.cards[0].number || cards[i].number == result.cards[2].number) continue;
                    result.cards[3] = cards[i];
                    break;
                }

                for(int i=cards.Length-1; i >= 0; i--)
                {
                    if (cards[i].number == result.cards[0].number || cards[i].number == result.cards[2].number || cards[i].number == result.cards[3].number) continue;
                    result.cards[4] = cards[i];
                    return result;
                }
            }
            return result;
        }

        internal static CardSet FindTwoPair(Card[] cards)
        {
            // Pairs are collected from low to high; the i++ skips the partner card, so three equal
            // cards count once, as a pair at the first two.
            List<Card[]> findCards = new List<Card[]>();

            for (int i = 0; i < cards.Length - 1; i++)
            {
                if (cards[i].number == cards[i + 1].number)
                {
                    findCards.Add(new Card[] { cards[i], cards[i + 1] });
                    i++;
                }
            }

            // Fewer than two distinct pairs means no two pair.
            if (findCards.Count < 2) { return null; }

            CardSet result = new CardSet();
            result.type = SET_TWO_PAIR;
            // The last two pairs collected are the highest two; the lower goes to indexes 0 and 1,
            // the higher to 2 and 3, as Compare expects.
            result.cards = new Card[] { findCards[findCards.Count - 2][0], findCards[findCards.Count - 2][1], findCards[findCards.Count - 1][0], findCards[findCards.Count - 1][1], null };

            // The kicker is the highest card of any other number, so with pairs of 3s, 8s and Js
            // one of the 3s can become the kicker.
            for (int i = cards.Length - 1; i >= 0; i--)
            {
                if (cards[i].number == result.cards[0].number || cards[i].number == result.cards[2].number) continue;
                result.cards[4] = cards[i];
                break;
            }

            return result;
        }

        /// <summary>
        /// Takes the first three equal cards, the lowest set of three, then fills two kickers of
        /// distinct numbers from the top down.
        /// </summary>
        internal static CardSet FindThreeKing(Card[] cards)
        {
            CardSet result = null;

            for (int i = 0; i < cards.Length - 2; i++)
            {
                if (cards[i].number == cards[i + 1].number && cards[i].number == cards[i + 2].number)
                {
                    result = new CardSet();
                    result.type = SET_THREE_KIND;
                    result.cards = new Card[] { cards[i], cards[i + 1], cards[i + 2], null, null };
                    break;
                }
            }

            if (result != null)
            {
                for (int i = cards.Length - 1; i >= 0; i--)
                {
                    if (cards[i].number == result.cards[0].number) continue;
                    result.cards[3] = cards[i];
                    break;
                }

                for (int i = cards.Length - 1; i >= 0; i--)
                {
                    if (cards[i].number == result.cards[0].number || cards[i].number == result.cards[3].number) continue;
                    result.cards[4] = cards[i];
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a run from each start index; straights found are kept in order and the last is
        /// returned.
        /// </summary>
        internal static CardSet FindStraight(Card[] cards)
        {
            List<Card[]> result = new List<Card[]>();
            // A run needs the start card plus four after it, so the start index stops at Length-5.
            for (int i = 0; i < cards.Length - 4; i++)
            {
                int count = 1;
                int next = 1;
                Card[] cardList = new Card[5];
                // The ace is the highest card after sorting, so checking the last slot is enough.
                // When that ace and a 2 are both present it is placed in front to make A,2,3,4,5,
                // and count starts at 2. With a 6 present the 2 starts 2 to 6 instead, which beats
                // the wheel.
                if (cards[cards.Length - 1].number == NUM_A && cards[i].number == NUM_2 && !cards.Any(delegate(Card c) { return c.number == NUM_6; }))
                {
                    cardList[0] = cards[cards.Length - 1];
                    cardList[1] = cards[i];
                    count++;
                }
                else
                {
                    cardList[0] = cards[i];
                }
                // Looks for the start value plus next. Because next grows only on a match, a
                // repeated number is skipped: in 4,5,5,6,7,8 the second 5 is passed over since the
                // search has moved on to 6. In the wheel case the 2 sits at index 1 and this still
                // seeks 3, 4 and 5.
                for (int j = i + 1; j < cards.Length; j++)
                {
                    if (cards[i].number + next == cards[j].number)
                    {
                        count++;
                        next++;
                        cardList[count - 1] = cards[j];
                        if (count >= 5)
                        {
                            result.Add(cardList);
                            break;
                        }
                    }
                }
            }

            // Later start indexes hold numbers at least as high, so the last run found is the
            // highest straight.
            if (result.Count > 0)
            {
                return new CardSet() { type = SET_STRAIGHT, cards = result[result.Count - 1] };
            }
            return null;
        }

        /// <summary>
        /// For each start card, collects it and the next four cards of its suit, ascending, and
        /// returns the last group found. With seven hearts, starts 0, 1 and 2 give three groups;
        /// the last, indexes 2 to 6, holds the top five.
        /// </summary>
        internal static CardSet FindFlush(Card[] cards)
        {
            List<Card[]> result = new List<Card[]>();
            for (int i = 0; i < cards.Length - 4; i++)
            {
                int count = 1;
                Card[] cardList = new Card[5];
                cardList[count - 1] = cards[i];
                for (int j = i + 1; j < cards.Length; j++)
                {
                    if (cards[i].flower == cards[j].flower)
                    {
                        count++;
                        cardList[count - 1] = cards[j];
                        if (count >= 5)
                        {
                            result.Add(cardList);
                            break;
                        }
                    }
                }
            }

            if (result.Count > 0)
            {
                return new CardSet() { type = SET_FLUSH, cards = result[result.Count - 1] };
            }
            return null;
        }

        /// <summary>
        /// Records a set of three at every start where three equal cards begin and keeps the last,
        /// the highest. The pair is then sought among other numbers and the highest is taken, so a
        /// second set of three can serve as the pair: in 5,5,5,9,9,9,K the result is three 9s with
        /// two 5s.
        /// </summary>
        internal static CardSet FindFullHouse(Card[] cards)
        {
            List<Card[]> findCards = new List<Card[]>();
            for (int i = 0; i < cards.Length - 2; i++)
            {
                if (cards[i].number == cards[i + 1].number && cards[i].number == cards[i + 2].number)
                {
                    findCards.Add(new Card[] { cards[i], cards[i + 1], cards[i + 2] });
                }
            }
            if (findCards.Count == 0) { return null; }

            Card[] cardList = new Card[5];
            cardList[0] = findCards[findCards.Count - 1][0];
            cardList[1] = findCards[findCards.Count - 1][1];
            cardList[2] = findCards[findCards.Count - 1][2];

            findCards.Clear();
            for (int i = 0; i < cards.Length - 1; i++)
            {
                if (cards[i].number != cardList[0].number && cards[i].number == cards[i + 1].number)
                {
                    findCards.Add(new Card[] { cards[i], cards[i + 1] });
                    i++;
                }
            }

            // Three of a kind with no other pair gives null here; CheckSet then moves on and
            // FindThreeKing catches it.
            if (findCards.Count == 0) { return null; }
            cardList[3] = findCards[findCards.Count - 1][0];
            cardList[4] = findCards[findCards.Count - 1][1];
            return new CardSet() { type = SET_FULL_HOUSE, cards = cardList };
        }

        /// <summary>
        /// Looks for four equal adjacent cards; the kicker is the highest card of another number.
        /// </summary>
        internal static CardSet FindFourKing(Card[] cards)
        {
            CardSet result = null;

            for (int i = 0; i < cards.Length - 3; i++)
            {
                if (cards[i].number == cards[i + 1].number && cards[i].number == cards[i + 2].number && cards[i].number == cards[i + 3].number)
                {
                    result = new CardSet();
                    result.type = SET_FOUR_KIND;
                    result.cards = new Card[] { cards[i], cards[i + 1], cards[i + 2], cards[i + 3], null };
                    break;
                }
            }

            if (result != null)
            {
                for (int i = cards.Length - 1; i >= 0; i--)
                {
                    if (cards[i].number == result.cards[0].number) continue;
                    result.cards[4] = cards[i];
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Works like FindStraight, but each step also requires the start card's suit; a card of
        /// the right number but another suit is passed over without advancing next. found is
        /// replaced each time a run completes, so the highest start wins.
        /// </summary>
        internal static CardSet FindStraightFlush(Card[] cards)
        {
            CardSet found = null;
            for (int i = 0; i < cards.Length - 4; i++)
            {
                int count = 1;
                int next = 1;
                Card[] cardList = new Card[5];
                int aceNumberIndexOfSameFlower = -1;

                if (cards[i].number == NUM_2 && !cards.Any(delegate(Card c) { return c.number == NUM_6 && c.flower == cards[i].flower; }))
                {
                    // This searches for an ace of the same suit as this 2, needed for the A to 5
                    // wheel. Only positions at least four past i are searched, since the 3, 4 and
                    // 5 must sit between them. A 6 of that suit makes 2 to 6, so no ace is sought.
                    for (int j = cards.Length - 1; j >= i + 4; j--)
                    {
                        if (cards[j].number == NUM_A && cards[j].flower == cards[i].flower)
                        {
                            aceNumberIndexOfSameFlower = j;
                        }
                    }
                }

                // With a same-suit ace found, the ace leads and count starts at 2, so only the 3,
                // 4 and 5 of that suit are still needed.
                if (aceNumberIndexOfSameFlower != -1)
                {
                    cardList[0] = cards[aceNumberIndexOfSameFlower];
                    cardList[1] = cards[i];
                    count++;
                }
                else { cardList[0] = cards[i]; }

                for (int j = i + 1; j < cards.Length; j++)
                {
                    if (cards[i].number + next == cards[j].number && cards[i].flower == cards[j].flower)
                    {
                        count++;
                        next++;
                        cardList[count - 1] = cards[j];
                        if (count >= 5)
                        {
                            found = new CardSet() { type = SET_STRAIGHT_FLUSH, cards = cardList };
                            break;
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Only a 10 can start; the J, Q, K and A of its suit must follow, and the first such run
        /// is returned.
        /// </summary>
        internal static CardSet FindRoyalStraightFlush(Card[] cards)
        {
            for (int i = 0; i < cards.Length - 4; i++)
            {
                if (cards[i].number != NUM_10)
                {
                    continue;
                }

                int count = 1;
                int next = 1;
                Card[] cardList = new Card[5];
                cardList[0] = cards[i];
                for (int j = i + 1; j < cards.Length; j++)
                {
                    if (cards[i].number + next == cards[j].number && cards[i].flower == cards[j].flower)
                    {
                        count++;
                        next++;
                        cardList[count - 1] = cards[j];
                        if (count >= 5)
                        {
                            return new CardSet() { type = SET_ROYAL_STRAIGHT_FLUSH, cards = cardList };
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Two cards are equal when suit and number match, whatever the instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj == null || !(obj is Card))
            {
                return false;
            }

            Card target = obj as Card;
            return target._flower == this._flower && target._number == this._number;
        }

        /// <summary>
        /// Equal cards get equal hashes, but different cards can collide: HEART 2 (1,0) and SPADE 3
        /// (0,1) both give 1.
        /// </summary>
        public override int GetHashCode()
        {
            return this._flower ^ this._number;
        }

    }
}
