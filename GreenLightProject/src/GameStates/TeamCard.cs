/*
 * Holds each team's running state: its car list, a score that starts at 100, and the affectors
 * acting on it. RecalcAffects rebuilds RotateMult, RotateBias, Toxic and ClearWay from the current
 * Affectors list, so those fields stay stale until it runs after the list changes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LorvoTec;
using LorvoTec.Hud;

using GreenLightProject.GameGraph;

namespace GreenLightProject.GameStates {
	class Affector{
		public int m_CarGroup;
		public float m_CurrentY;
		public AffectType m_Affect;
		public LorvoTec.Timer m_Timer;
		public LorvoTec.Timer m_EnterTimer;
		public int FromID;
		public int ToID;
	}
	class TeamCard {
		public List<int> CarList;
		public float Score;
		public List<Affector> Affectors;
		public List<Affector> AffectorsExpire;
		public float RotateMult;
		public float RotateBias;
		public bool Toxic;
		public bool ClearWay;
		public float AngleAcc;
		public LorvoTec.Timer FlashTimer;
		public Microsoft.Xna.Framework.Vector4 FlashColour;
		public Microsoft.Xna.Framework.Vector4 DefaultColour;

		public TeamCard() {
			CarList = new List<int>(64);
			Affectors = new List<Affector>(4);
			AffectorsExpire = new List<Affector>(4);
			Score = 100;
			AngleAcc = 0;
			ClearState();
		}

		/// <summary>
		/// Sets the same defaults that RecalcAffects starts from.
		/// </summary>
		private void ClearState() { 	
			RotateMult = 1.0f;
			RotateBias = 0.0f;
			Toxic = false;
			ClearWay = false;
		}

		public bool IsEntryUsed(DisableLinkEntry entry) {
			// Matches only NoEntry affectors that have both the same FromID and the same ToID as
			// the entry.
			foreach (Affector a in Affectors)
				if (a.m_Affect == AffectType.NoEntry)
					if (a.FromID == entry.FromID)
						if (a.ToID == entry.ToID)
							return true;
			return false;
		}

		/// <summary>
		/// Rotate affectors stack: each multiplies RotateMult by 1.5 and adds 5 to RotateBias, so
		/// two Rotates give 2.25 and 10. Toxic and ClearWay become true if any affector of that
		/// type is present.
		/// </summary>
		public void RecalcAffects() {
			Toxic = false;
			RotateMult = 1.0f;
			RotateBias = 0.0f;
			ClearWay = false;
			foreach (Affector a in Affectors) {
				switch (a.m_Affect) {
					case AffectType.Rotate:
						RotateMult *= 1.5f;
						RotateBias += 5.0f;
						break;
					case AffectType.Toxic:
						Toxic = true;
						break;
					case AffectType.ClearWay:
						ClearWay = true;
						break;
				}
			}
		}
	}
	class SurvivalTeam {
		public int Score;
		public bool MapSelector;
	}
}
