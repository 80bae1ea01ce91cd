// One account of the server stand-in: what it owns, kept in memory.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		public int AccountId;
		public int PlatformId;
		public string Token;
		public int UserType;
		/// <summary>The key of the signed-in session; null when signed out.</summary>
		public string SessionKey;
		/// <summary>"" until the player picks one.</summary>
		public string NickName = string.Empty;

		public int Gold;
		public int Cash;
		public int Point;
		public long RankExp;
		public int ProfileNumber;
		public int TutorialStep;
		public int InfinityFloor = 1;
		public int SleepEnter;
		public DateTime SleepTime;
		public DateTime FreeCharacterTime;
		public DateTime FreeGearTime;
		public int DailyCount = 1;
		public int DailyReward;

		/// <summary>Swords, and when the wait for the next one began.</summary>
		public int Swords;
		public DateTime SwordTime;
		/// <summary>Arena tickets, and when the wait for the next one began.</summary>
		public int PvpTickets;
		public DateTime PvpTicketTime;

		public readonly List<Monster> Monsters = new List<Monster>();
		public readonly List<Gear> Gear = new List<Gear>();
		/// <summary>[team 0..3, slot 0..2] monster ids, 0 for an empty slot (the client's teams: normal, expedition, arena, infinity).</summary>
		public readonly int[,] Teams = new int[4, 3];

		/// <summary>
		/// Adds one to count for each whole period since time, up to cap, and moves time on by as many
		/// periods. At (or above) the cap nothing is waiting, so time becomes now: a count spent later
		/// comes back one period after that.
		/// </summary>
		public static void Regenerate(ref int count, ref DateTime time, int cap, int seconds, DateTime now)
		{
			if (count < cap && now > time)
			{
				int periods = (int)Math.Min((now - time).TotalSeconds / seconds, cap - count);
				count += periods;
				time = time.AddSeconds((double)periods * seconds);
			}
			if (count >= cap)
				time = now;
		}
	}

	public class Monster
	{
		public int Id;
		public int Code;
		public int Level = 1;
		public long Exp;
		public int EnchantLevel;
		public int EnchantPoint;
		public int Transcendence;
		public long TranscendenceExp;
		public int PassiveSlot;
		/// <summary>Battle HP in percent.</summary>
		public int Hp = 100;
		public int[] SkillLevels = new int[] { 1, 1, 1, 1 };
	}

	public class Gear
	{
		public int Id;
		public int Code;
		public long Exp;
		/// <summary>The monster wearing it (0 = none) and the equip slot 1..6 it sits in.</summary>
		public int EquipMonsterId;
		public int Slot;
	}
}
