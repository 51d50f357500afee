/*
 * Builds the unit counter graphics for WPF. It provides the base and top type enums, picks image
 * resource names by type, size and owner, and composes a 3x3 Grid. That grid holds the top image,
 * the base image and an outlined strength number. The create methods wrap the grid in a canvas
 * rectangle and a sprite, optionally transformed by the shared map offset. A set of paired
 * converters maps the enums to and from display strings such as "Motorized", with ERROR or null
 * for anything unknown.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using NLog;
using WpfGameLib;

namespace TacticsLib
{
	#region UnitImage - holds routines that manipulate graphics work
	public class UnitImage
	{
		#region storage

		public enum FigureSize { SMALL, MEDIUM, LARGE };
		public enum BaseType { STA, FOOT, HORSE, WHEEL, TRACK, ERROR };
		public enum TopType { ARTY, TANK, INF, ERROR };
		public enum OtherType { SUPPLIES, ERROR };
		/// <summary>
		/// The SMALL and MEDIUM sizes share the SmlMed constants, and LARGE uses the Lrg constants.
		/// Widths and heights are in device-independent pixels.
		/// </summary>
		public const int SmlMedImageWidth = 25;
		public const int SmlMedStatWidth = 30;
		public const int SmlMedStatHeight = 50;
		public const int SmlMedRow1Height = 20;
		public const int SmlMedRow2Height = 10;
		public const int SmlMedRow3Height = 16;
		public const int SmlMedFontSize = 14;
		public const int LrgFontSize = 20;
		public const int LrgRow1Height = 40;
		public const int LrgRow2Height = 20;
		public const int LrgRow3Height = 25;
		public const int LrgImageWidth = 50;
		public const int LrgStatWidth = 60;
		public const int LrgStatHeight = 85;

		#endregion storage

		#region create items

		/// <summary>
		/// Same as CreateImageRectNoTransform, except that the rectangle is also scaled and offset
		/// by the current map back-scale and offsets, so it sits correctly on the map.
		/// </summary>
		public static SpriteAnimatedSequenceImage CreateImageRect(
			TopType aTop, BaseType aBase, UnitImage.FigureSize aSize,
			string aName, string aBaseName, int aStrength, Utility.Side aOwner,
			bool aDrawDark)
		{
			Rectangle r = RectCanvas.CreateImageRectangle(
				UnitImage.CreateUnitStatGrid(aTop, aBase, aSize, aName, aStrength, aOwner, aDrawDark), aBaseName, aBaseName);
			r.RenderTransform = WpfGameLib.WglUtility.CreateRenderTransform(r, Utility.Work.Offset.BackScaleFactor,
				Utility.Work.Offset.BackOffsetX, Utility.Work.Offset.BackOffsetY, true);
			return new SpriteAnimatedSequenceImage(r);
		}

		public static SpriteAnimatedSequenceImage CreateImageRectNoTransform(
			TopType aTop, BaseType aBase, UnitImage.FigureSize aSize,
			string aName, string aBaseName, int aStrength, Utility.Side aOwner,
			bool aDrawDark)
		{
			return new SpriteAnimatedSequenceImage(RectCanvas.CreateImageRectangle(
				UnitImage.CreateUnitStatGrid(aTop, aBase, aSize, aName, aStrength, aOwner, aDrawDark), aBaseName, aBaseName));
		}

		/// <summary>
		/// typeValue is a display string such as "Foot", "Tank" or "Supplies". A base match wins
		/// over a top match, and a top match over a supplies match. The result is null when none of
		/// the three converters recognises the string.
		/// </summary>
		public static Rectangle StringToImageRectangle(string typeValue, FigureSize aSize, Utility.Side aOwner)
		{
			Rectangle r = null;
			TopType tt;
			BaseType bt;
			OtherType ot;
			UnitImage.StringToImageType(typeValue, out bt, out tt, out ot);
			if (bt != BaseType.ERROR)
			{
				r = RectCanvas.CreateImageRectangle(GetImage(GetIdentBaseT(bt, aSize, aOwner), "Bases"), "base","unbase");
			}
			else if (tt != TopType.ERROR)
			{
				r = RectCanvas.CreateImageRectangle(GetImage(GetIdentTopT(tt, aSize, aOwner), "Tops"), "top", "untop");
			}
			else if (ot != OtherType.ERROR)
			{
				// Supplies use one fixed image, regardless of aSize and aOwner.
				r = RectCanvas.CreateImageRectangle("pack://application:,,,/images", "Bases/complex.png", "slt", 1);
			}
			return r;
		}

		public static Grid CreateUnitStatGrid(TopType aTop, BaseType aBase, FigureSize aSize, string aName, int aStrength, Utility.Side aOwner,
			bool aDrawDark)
		{
			// Small: a 30 by 50 grid whose rows total 20+10+16 = 46. Large: a 60 by 85 grid whose
			// rows total 40+20+25 = 85.
			int rgHT = (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? SmlMedStatHeight : LrgStatHeight;
			int rgWD = (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? SmlMedStatWidth : LrgStatWidth;

			Grid gr = new Grid
			{
				Height = rgHT,
				Width = rgWD,
			};
			CreateStatRowsColumns(gr, aSize);
			gr.HorizontalAlignment = HorizontalAlignment.Center;
			gr.VerticalAlignment = VerticalAlignment.Center;

			string topName = GetIdentTopT(aTop, aSize, aOwner);
			string baseName = GetIdentBaseT(aBase, aSize, aOwner);

			// The rows and columns must already exist before the images are placed in the middle
			// column. The top image goes in row 0 and the base image in row 1.
			Rectangle topI = RectCanvas.CreateImageRectangle(GetImage(topName, "Tops"), aName, "untop");
			if (aDrawDark)
			{
				// Dark drawing dims both images to 70 percent opacity. It also swaps the text
				// colours in AddHpText.
				topI.Opacity = 0.7;
			}
			gr.Children.Add(topI);
			Grid.SetRow(topI, 0);
			Grid.SetColumn(topI, 1);

			Rectangle baseI = RectCanvas.CreateImageRectangle(GetImage(baseName, "Bases"), aName, "unbase");
			if (aDrawDark)
			{
				baseI.Opacity = 0.7;
			}
			gr.Children.Add(baseI);
			Grid.SetRow(baseI, 1);
			Grid.SetColumn(baseI, 1);

			int fontSize = (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? SmlMedFontSize : LrgFontSize;
			// The strength number goes in row 2, spanning all three columns so it centres under
			// the images.
			AddHpText(gr, fontSize, aStrength, 2, 0, 3, aDrawDark);

			return gr;
		}

		/// <summary>
		/// Draws the same number three times. Two copies are offset by -2,-2 and +2,+2 in the
		/// opposite colour, then one copy sits unshifted on top, since later Grid children render
		/// above earlier ones. The result is an outlined number. When not dark, the outline is
		/// light grey behind black. When dark, it is black behind light grey.
		/// </summary>
		private static void AddHpText(Grid gr, int aFontSize, int aStrength, int aRow, int aCol, int aSpan, bool aDrawDark)
		{
			TextBlock txt = CreateTextBlock(aStrength.ToString(), aFontSize, FontWeights.Bold, !aDrawDark, -2, -2);
			gr.Children.Add(txt);
			Grid.SetRow(txt, aRow);
			Grid.SetColumn(txt, aCol);
			Grid.SetColumnSpan(txt, aSpan);
			txt = CreateTextBlock(aStrength.ToString(), aFontSize, FontWeights.Bold, !aDrawDark, 2, 2);
			gr.Children.Add(txt);
			Grid.SetRow(txt, aRow);
			Grid.SetColumn(txt, aCol);
			Grid.SetColumnSpan(txt, aSpan);
			txt = CreateTextBlock(aStrength.ToString(), aFontSize, FontWeights.Bold, aDrawDark, 0, 0);
			gr.Children.Add(txt);
			Grid.SetRow(txt, aRow);
			Grid.SetColumn(txt, aCol);
			Grid.SetColumnSpan(txt, aSpan);
		}

		private static TextBlock CreateTextBlock(string aText, int aFontSize, FontWeight aFontWeight, bool aDrawDark, int aLeftMargin, int aTopMargin)
		{
			TextBlock txt = new TextBlock();
			txt.Text = aText;
			txt.FontSize = aFontSize;
			txt.FontWeight = aFontWeight;
			// The flag here means light grey, not dimmed. AddHpText passes !aDrawDark for the
			// outline copies to get the contrasting colour.
			txt.Foreground = aDrawDark ? new SolidColorBrush(Colors.LightGray) : new SolidColorBrush(Colors.Black);
			txt.VerticalAlignment = VerticalAlignment.Top;
			txt.HorizontalAlignment = HorizontalAlignment.Center;
			// A zero offset leaves the default margin, so the top copy stays centred.
			if (aLeftMargin != 0 || aTopMargin != 0)
			{
				txt.Margin = new Thickness(aLeftMargin, aTopMargin, 0, 0);
			}
			return txt;
		}

		#endregion create items

		#region utility
		public static System.Windows.Media.Imaging.BitmapImage GetImage(string aFigureName, string aDir)
		{
			// Builds a pack URI into the application's resources, for example
			// Images/Bases/baseFootSmWht.png. The file must exist under that folder and name.
			return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/" + aDir + "/" + aFigureName + ".png"));
		}
		/// <summary>
		/// SMALL and MEDIUM map to the "Sm" image, and LARGE maps to the "Med" image for WHITE or
		/// BLACK, or to the bare name for any other owner. For example, FOOT, LARGE and BLACK give
		/// "baseFootMedBlk".
		/// </summary>
		public static string GetIdentBaseT(BaseType aBase, FigureSize aSize, Utility.Side aOwner)
		{
			switch (aBase)
			{
				#region FOOT base

				case BaseType.FOOT:
					switch (aOwner)
					{
						case Utility.Side.WHITE:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseFootSmWht" : "baseFootMedWht";
						case Utility.Side.BLACK:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseFootSmBlk" : "baseFootMedBlk";
						default:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseFootSm" : "baseFoot";
					}

				#endregion FOOT base
				#region HORSE base

				case BaseType.HORSE:
					switch (aOwner)
					{
						case Utility.Side.WHITE:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseHorseSmWht" : "baseHorseMedWht";
						case Utility.Side.BLACK:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseHorseSmBlk" : "baseHorseMedBlk";
						default:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseHorseSm" : "baseHorse";
					}

				#endregion HORSE base
				#region WHEEL base

				case BaseType.WHEEL:
					switch (aOwner)
					{
						case Utility.Side.WHITE:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseWheelSmWht" : "baseWheelMedWht";
						case Utility.Side.BLACK:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseWheelSmBlk" : "baseWheelMedBlk";
						default:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseWheelSm" : "baseWheel";
					}

				#endregion WHEEL base
				#region TRACK base

				case BaseType.TRACK:
					switch (aOwner)
					{
						case Utility.Side.WHITE:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseTrackSmWht" : "baseTrackMedWht";
						case Utility.Side.BLACK:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseTrackSmBlk" : "baseTrackMedBlk";
						default:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseTrackSm" : "baseTrack";
					}

				#endregion TRACK base
				#region STA base
				// Covers STA and also ERROR, so an unrecognised base still gets the static base
				// image.
				default:
					switch (aOwner)
					{
						case Utility.Side.WHITE:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseStaSmWht" : "baseStaMedWht";
						case Utility.Side.BLACK:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseStaSmBlk" : "baseStaMedBlk";
						default:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "baseStaSm" : "baseSta";
					}

				#endregion STA base
			}
		}

		public static string GetIdentTopT(TopType aTop, FigureSize aSize, Utility.Side aOwner)
		{
			switch (aTop)
			{
				#region TANK top
				case TopType.TANK:
					switch (aOwner)
					{
						case Utility.Side.WHITE:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "topTankSmWht" : "topTankMedWht";
						case Utility.Side.BLACK:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "topTankSmBlk" : "topTankMedBlk";
						default:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "topTankSm" : "topTank";
					}
				#endregion TANK top
				#region ARTY top
				case TopType.ARTY:
					switch (aOwner)
					{
						case Utility.Side.WHITE:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "topArtySmWht" : "topArtyMedWht";
						case Utility.Side.BLACK:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "topArtySmBlk" : "topArtyMedBlk";
						default:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "topArtySm" : "topArty";
					}
				#endregion ARTY top
				#region INF top
				case TopType.INF:
					switch (aOwner)
					{
						case Utility.Side.WHITE:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "topInfSmWht" : "topInfMedWht";
						case Utility.Side.BLACK:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "topInfSmBlk" : "topInfMedBlk";
						default:
							return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "topInfSm" : "topInf";
					}
				#endregion INF top
				#region default top
				// An unknown top type ignores the owner and falls back to an artillery name.
				default:
					return (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? "TopArtySm" : "TopArty";
				#endregion default top
			}
		}

		#endregion utility

		#region create

		private static void CreateStatRowsColumns(Grid gr, FigureSize aSize)
		{
			// Centres the image column. The two side columns each get half the leftover width,
			// using integer division. Small gives (30-25)/2 = 2, so the columns are 2, 25 and 2.
			// Large gives (60-50)/2 = 5, so the columns are 5, 50 and 5.
			int wd = (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? SmlMedImageWidth : LrgImageWidth;
			int fwd = (aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? SmlMedStatWidth : LrgStatWidth;

			RowDefinition r = new RowDefinition();
			r.Height = new GridLength((aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? SmlMedRow1Height : LrgRow1Height);
			RowDefinition r2 = new RowDefinition();
			r2.Height = new GridLength((aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? SmlMedRow2Height : LrgRow2Height);
			RowDefinition r3 = new RowDefinition();
			r3.Height = new GridLength((aSize == FigureSize.SMALL || aSize == FigureSize.MEDIUM) ? SmlMedRow3Height : LrgRow3Height);

			ColumnDefinition c = new ColumnDefinition();
			int ico = (fwd - wd) / 2;
			c.Width = new GridLength(ico);
			ColumnDefinition c2 = new ColumnDefinition();
			c2.Width = new GridLength(wd);
			ColumnDefinition c3 = new ColumnDefinition();
			c3.Width = new GridLength(ico);

			gr.RowDefinitions.Add(r);
			gr.RowDefinitions.Add(r2);
			gr.RowDefinitions.Add(r3);
			gr.ColumnDefinitions.Add(c);
			gr.ColumnDefinitions.Add(c2);
			gr.ColumnDefinitions.Add(c3);
		}

		#endregion create

		#region json

		/// <summary>
		/// Runs all three converters on the same string. Each output that does not recognise it is
		/// set to ERROR, so at most one of them comes back as a real value.
		/// </summary>
		public static void StringToImageType(string aValue, out BaseType bt, out TopType tt, out OtherType ot)
		{
			bt = StringToBaseType(aValue);
			tt = StringToTopType(aValue);
			ot = StringToOtherType(aValue);
		}

		/// <summary>
		/// This and StringToBaseType are inverses for every non-ERROR value. For example, WHEEL
		/// becomes "Motorized" and back. ERROR becomes null.
		/// </summary>
		public static string BaseTypeToString(UnitImage.BaseType bt)
		{
			switch (bt)
			{
				case UnitImage.BaseType.STA:
					return "Static";
				case UnitImage.BaseType.FOOT:
					return "Foot";
				case UnitImage.BaseType.HORSE:
					return "Horse";
				case UnitImage.BaseType.WHEEL:
					return "Motorized";
				case UnitImage.BaseType.TRACK:
					return "Mechanized";
				default:
					return null;
			}

		}
		/// <summary>
		/// The match is exact and case-sensitive. A null or unknown string falls to the default and
		/// yields ERROR.
		/// </summary>
		public static UnitImage.BaseType StringToBaseType(string bt)
		{
			switch (bt)
			{
				case "Static":
					return UnitImage.BaseType.STA;
				case "Foot":
					return UnitImage.BaseType.FOOT;
				case "Horse":
					return UnitImage.BaseType.HORSE;
				case "Motorized":
					return UnitImage.BaseType.WHEEL;
				case "Mechanized":
					return UnitImage.BaseType.TRACK;
				default:
					return UnitImage.BaseType.ERROR;
			}
		}

		public static string TopTypeToString(UnitImage.TopType tt)
		{
			switch (tt)
			{
				case UnitImage.TopType.ARTY:
					return "Artillery";
				case UnitImage.TopType.TANK:
					return "Tank";
				case UnitImage.TopType.INF:
					return "Infantry";
				default:
					return null;
			}
		}

		/// <summary>
		/// Inverse of TopTypeToString. Anything other than the three exact names, including null,
		/// gives ERROR.
		/// </summary>
		public static UnitImage.TopType StringToTopType(string tt)
		{
			switch (tt)
			{
				case "Artillery":
					return UnitImage.TopType.ARTY;
				case "Tank":
					return UnitImage.TopType.TANK;
				case "Infantry":
					return UnitImage.TopType.INF;
				default:
					return UnitImage.TopType.ERROR;
			}
		}

		public static string OtherTypeToString(UnitImage.OtherType tt)
		{
			switch (tt)
			{
				case UnitImage.OtherType.SUPPLIES:
					return "Supplies";
				default:
					return null;
			}
		}

		/// <summary>
		/// Only the exact string "Supplies" is recognised. Every other input, including null, gives
		/// ERROR.
		/// </summary>
		public static UnitImage.OtherType StringToOtherType(string tt)
		{
			switch (tt)
			{
				case "Supplies":
					return UnitImage.OtherType.SUPPLIES;
				default:
					return UnitImage.OtherType.ERROR;
			}
		}
		#endregion json
	}
	#endregion UnitImage

}
