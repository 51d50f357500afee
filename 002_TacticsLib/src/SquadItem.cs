/*
 * Models a squad: a slice of a parent unit's troops carrying the same base and top type, owner and
 * move points, plus a red-dot sprite that tracks it on a canvas. BuildSquadsFromUnit splits a unit
 * into squads of at most ten troops. Each squad then gets a sprite from SetImageRect and is placed
 * with AddToCanvas. PickTarget draws a random live squad of another faction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using NLog;
using WpfGameLib;

namespace TacticsLib
{
	#region SquadItem

	[Serializable]
	public class SquadItem
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();

		public UnitImage.BaseType Btype;                   // include the type of the squad
		public UnitImage.TopType Ttype;
    public string Name;                                // name of the unit (like: 'Gen. Tr Corps')
		public string BaseName;
    public Utility.Side Owner;                      // WHITE, BLACK, or Undefined
    public int Strength;                            // the amount of troops in the squad
    public UnitItem ParentUnit;                     // points to the unit a squad is in
		[XmlIgnore]
		public Point AbsoluteLocation { get; set; }
		/// <summary>
		/// Set by AddToCanvas and copied by the copy constructor. It is not serialized, so it must
		/// be re-established after loading.
		/// </summary>
		[XmlIgnore]
		private SpriteAnimatedSequenceImage ImageRect;
		public int MovePoints;                          // how far the squad can move
		public bool WasHit;

		#region constructors

		/// <summary>
		/// Sets no MovePoints and creates no sprite, so ImageRect stays null until SetImageRect is
		/// called.
		/// </summary>
		public SquadItem()
		{
			this.Btype = UnitImage.BaseType.STA;
			this.Ttype = UnitImage.TopType.INF;
			this.Owner = Utility.Side.UNKNOWN;
			this.Strength = 0;
			this.ParentUnit = null;
			this.Name = "";
			this.BaseName = "";
			this.AbsoluteLocation = new Point(0, 0);
		}
		public SquadItem(UnitImage.BaseType aBtype, UnitImage.TopType aTtype, string aName,
			string aBaseName, int aStrength, int aMovePoints, Utility.Side aOwner, UnitItem aParentUnit)
		{
			this.Btype = aBtype;
			this.Ttype = aTtype;
			this.Name = aName;
			this.BaseName = aBaseName;
			this.Strength = aStrength;
			this.MovePoints = aMovePoints;
			this.AbsoluteLocation = new Point(0, 0);
			this.Owner = aOwner;
			this.ParentUnit = aParentUnit;
			// Each constructed squad gets its own sprite built from the shared map offset at this
			// moment.
			this.SetImageRect();
		}

		public SquadItem(SquadItem aFrom)
		{
			this.Btype = aFrom.Btype;
			this.Ttype = aFrom.Ttype;
			this.Name = aFrom.Name;
			this.BaseName = aFrom.BaseName;
			this.Strength = aFrom.Strength;
			this.MovePoints = aFrom.MovePoints;
			// Copies the coordinates into a new Point rather than sharing the source's value.
			// ParentUnit, however, keeps pointing at the same unit.
			this.AbsoluteLocation = new Point(aFrom.AbsoluteLocation.X, aFrom.AbsoluteLocation.Y);
			this.Owner = aFrom.Owner;
			this.ParentUnit = aFrom.ParentUnit;
			// The copy builds a fresh sprite instead of sharing aFrom's, so removing one from a
			// canvas leaves the other in place.
			this.SetImageRect();
		}
		#endregion constructors

		#region toString
		/// <summary>
		/// A null-tolerant wrapper, so log lines can print a missing squad as "null" without a
		/// check at each call site.
		/// </summary>
		public static string ToStringP(SquadItem aValue)
		{
			if (aValue == null)
			{
				return "null";
			}
			return aValue.ToString();
		}
		public override string ToString()
		{
			return ("Btype=" + this.Btype +
				", Ttype=" + this.Ttype +
				", BaseName='" + (this.BaseName == null ? "null" : this.BaseName) + "'" +
				", Owner=" + this.Owner +
				", Strength=" + this.Strength +
				", MP=" + this.MovePoints +
				", WasHit=" + this.WasHit.ToString());
		}
		public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
		{
			string s = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
			logger.Log(aLevel, s);
		}
		public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
		{
			// Returns an empty string when the logger would drop aLevel anyway, which skips
			// building the text.
			if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			// BASIC depth gives a single line reusing ToString. Any other depth gives a header, a
			// detail line and an end marker, each ending in a newline.
			if (aDepth == IdLibrary.LogDocDepth.BASIC)
			{
				sb.Append(aIndent + aHeader + " " + this.ToString());
				return sb.ToString();
			}
			sb.AppendLine(aIndent + aHeader + " SquadItem (" + aDepth + "):");
			sb.AppendLine(aIndent + "    Btype=" + this.Btype +
				", Ttype=" + this.Ttype +
				", BaseName='" + (this.BaseName == null ? "null" : this.BaseName) + "'" +
				", Owner=" + this.Owner +
				", Strength=" + this.Strength +
				", MP=" + this.MovePoints +
				", WasHit=" + this.WasHit.ToString());
			sb.AppendLine(aIndent + "    End of SquadItem");
			return sb.ToString();
		}

		#endregion toString

		#region roll and draw methods

		public void SetImageRect()
		{
			Rectangle sr = RectCanvas.CreateImageRectangle(UnitImage.GetImage("reddot", "Fields"), "reddot", "reddot");
			// Scales and offsets the dot by the current map back-scale and offsets, so it lines up
			// with the background map at creation time.
			sr.RenderTransform = WglUtility.CreateRenderTransform(sr, Utility.Work.Offset.BackScaleFactor,
				Utility.Work.Offset.BackOffsetX, Utility.Work.Offset.BackOffsetY, true);
			ImageRect = new SpriteAnimatedSequenceImage(sr);
		}

		public void RemoveFromCanvas(RectCanvas aCanvas)
		{
			// A sprite only has a tagged name once it has been placed on a canvas. This check
			// skips squads that were never drawn or have no sprite.
			if (this.ImageRect?.TaggedName != null)
			{
				aCanvas.RemoveSasi(this.ImageRect);
			}
		}

		public bool AddToCanvas(RectCanvas aCanvas, Point aPt, bool aUseDot)
		{
			this.AbsoluteLocation = new Point(aPt.X, aPt.Y);
			string taggedName;
			// The sprite's own Name is used as the tag base, at the shared unit Z level.
			this.ImageRect.AddAnimationToCanvas(aCanvas, ImageRect.Name, aPt.X, aPt.Y, Utility.UnitZLevel, out taggedName);
			// Returns true when the canvas call hands back no tagged name.
			return taggedName == null;
		}

		public void AdjustPositionFromMap(RectCanvas aCanvas, double aBackScaleFactor, double aBackOffsetX, double aBackOffsetY)
		{
			// Only sprites already on a canvas are re-transformed after the map is panned or
			// zoomed.
			if (this.ImageRect.TaggedName != null)
			{
				this.ImageRect.SetRenderTransform(aCanvas, aBackScaleFactor, aBackOffsetX, aBackOffsetY, true);
			}
		}

		public SquadItem PickTarget(List<SquadItem> aAllSquads)
		{
			List<SquadItem> l = new List<SquadItem>();
			Utility.Faction ft = Utility.SideToFaction(this.Owner);
			foreach (SquadItem si in aAllSquads)
			{
				// Candidates must have at least one troop and belong to a different faction. Sides
				// are compared through their factions, so two sides mapping to the same faction
				// never target each other.
				if (si.Strength >= 1 && Utility.SideToFaction(si.Owner) != ft)
				{
					l.Add(si);
				}
			}

			if (l.Count < 1)
			{
				return null;
			}
			else
			{
				// A uniform pick from the shared random source. For example, with three candidates
				// Next(3) yields 0, 1 or 2.
				int rn = Utility.rnd.Next(l.Count);
				return l[rn];
			}
		}
		public string GetImageTaggedName()
		{
			return this.ImageRect?.TaggedName;
		}

		public SpriteAnimatedSequenceImage GetImageRect()
		{
			return this.ImageRect;
		}
		#endregion roll and draw methods

		public static List<SquadItem> BuildSquadsFromUnit(UnitItem aUnit)
		{
			List<SquadItem> l = new List<SquadItem>();
			// A strength of zero or less skips the loop and yields an empty list.
			int sts = aUnit.Strength;
			int ctr = 0;
			while (sts > 0)
			{
				// Each pass peels off up to ten troops. For example, strength 25 gives squads of
				// 10, 10 and 5 named Name_1, Name_2 and Name_3, whose strengths sum back to the
				// unit's.
				int c = (sts >= 10) ? 10 : sts;
				sts -= c;
				ctr++;

				SquadItem s = new SquadItem(aUnit.Btype, aUnit.Ttype, aUnit.Name + "_" + ctr, aUnit.BaseName, c, aUnit.MovePoints, aUnit.Owner, aUnit);
				l.Add(s);
			}

			return l;
		}
	}
	#endregion SquadItem
}
