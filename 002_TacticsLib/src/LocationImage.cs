/*
 * Builds the WPF visuals for a map location: a small grid with the location's picture above a
 * shortened name label, which CreateImageRect wraps in a SpriteAnimatedSequenceImage with a render
 * transform. Each size choice has two branches: SMALL and MEDIUM use the SmlMed constants, and any
 * other FigureSize uses the Lrg ones. Pictures are PNG resources in the application's Images
 * folder, picked by location name and size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WpfGameLib;

namespace TacticsLib {
  public class LocationImage {
    /// <summary>
    /// Row heights add up to 46 of the 50-pixel small grid and exactly 85 in the large one. The
    /// image width is the middle column, and the rest of the stat width is split between the two
    /// side columns.
    /// </summary>
    public const int SmlMedImageWidth = 25,
                     SmlMedStatWidth = 30, SmlMedStatHeight = 50,
                     SmlMedRow1Height = 30, SmlMedRow2Height = 16,
                     SmlMedFontSize = 12,
                     LrgFontSize = 18,
                     LrgRow1Height = 60, LrgRow2Height = 25, LrgImageWidth = 50,
                     LrgStatWidth = 60, LrgStatHeight = 85;

    /// <summary>
    /// The stat grid is built first and passed to RectCanvas.CreateImageRectangle, with aBaseName
    /// used for both name arguments. The transform uses the shared back scale factor and offsets in
    /// Utility.Work.Offset.
    /// </summary>
    public static SpriteAnimatedSequenceImage CreateImageRect(UnitImage.FigureSize aSize, string aName, string aBaseName, Utility.Side aOwner) {
      Rectangle rect = RectCanvas.CreateImageRectangle(CreateStatGrid(aSize, aName, aOwner), aBaseName, aBaseName);
      rect.RenderTransform = WglUtility.CreateRenderTransform(rect, Utility.Work.Offset.BackScaleFactor, Utility.Work.Offset.BackOffsetX, Utility.Work.Offset.BackOffsetY, true);
      return new SpriteAnimatedSequenceImage(rect);
    }
    public static Grid CreateStatGrid(UnitImage.FigureSize aSize, string aName, Utility.Side aOwner) {
      int gridHeight = aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? SmlMedStatHeight : LrgStatHeight;
      int gridWidth = aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? SmlMedStatWidth : LrgStatWidth;
      Grid gr = new Grid() { Height = gridHeight, Width = gridWidth };
      CreateStatRowsColumns(gr, aSize);
      gr.HorizontalAlignment = HorizontalAlignment.Center;
      gr.VerticalAlignment = VerticalAlignment.Center;
      // The picture sits in the middle column of the top row, and the label below spans all three
      // columns so it can be wider than the picture.
      Rectangle rg = RectCanvas.CreateImageRectangle(GetImage(GetIdentBaseT(aSize, aName), "Locations"), aName, "loca");
      gr.Children.Add(rg);
      Grid.SetRow(rg, 0); Grid.SetColumn(rg, 1);
      AddHpText(gr, aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? SmlMedFontSize : LrgFontSize, aName,  1, 0, 3);
      return gr;
    }

    private static void AddHpText(Grid gr, int aFontSize, string aName, int aRow, int aCol, int aSpan) {
      TextBlock tb = new TextBlock();
      // Names of up to three characters are shown whole, and longer ones are cut to three plus a
      // period, so London becomes Lon.
      if (aName.Length < 4) tb.Text = aName; else tb.Text = aName.Substring(0,3)+".";
      tb.FontSize = aFontSize; tb.FontWeight = FontWeights.Bold;
      tb.Foreground = new SolidColorBrush(Colors.Black);
      tb.VerticalAlignment = VerticalAlignment.Top; tb.HorizontalAlignment = HorizontalAlignment.Center;
      gr.Children.Add(tb);
      Grid.SetRow(tb, aRow); Grid.SetColumn(tb, aCol); Grid.SetColumnSpan(tb, aSpan);
    }

    public static BitmapImage GetImage(string aFigureName, string aDir) {
      // Builds a WPF pack URI into the application's own resources; for example, Locations and
      // parisSm give /Images/Locations/parisSm.png.
      return new BitmapImage(new Uri("pack://application:,,,/Images/" + aDir + "/" + aFigureName + ".png"));
    }
    /// <summary>
    /// Only London and Paris have their own pictures, and any other name falls back to the generic
    /// city image. SMALL and MEDIUM get the Sm variant, and larger sizes get Med.
    /// </summary>
    public static string GetIdentBaseT(UnitImage.FigureSize aSize, string aName) {
      switch (aName) {
        case "London" : return aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? "londonSm" : "londonMed";
        case "Paris"  : return aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? "parisSm" : "parisMed";
        default       : return aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? "citySm" : "cityMed";
      }
    }
    private static void CreateStatRowsColumns(Grid gr, UnitImage.FigureSize aSize) {
      int imWidth = aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? SmlMedImageWidth : LrgImageWidth;
      int statWidth = aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? SmlMedStatWidth : LrgStatWidth;
      RowDefinition r1 = new RowDefinition(); r1.Height = new GridLength(aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? SmlMedRow1Height : LrgRow1Height);
      RowDefinition r2 = new RowDefinition(); r2.Height = new GridLength(aSize == UnitImage.FigureSize.MEDIUM || aSize == UnitImage.FigureSize.SMALL ? SmlMedRow2Height : LrgRow2Height);
      // The side columns share the leftover width using integer division. Small gives (30-25)/2 =
      // 2 each, so 29 of 30 pixels are used; large gives (60-50)/2 = 5, filling all 60.
      ColumnDefinition c1 = new ColumnDefinition(); int cSide = (statWidth - imWidth) / 2; c1.Width = new GridLength(cSide);
      ColumnDefinition c2 = new ColumnDefinition(); c2.Width = new GridLength(imWidth);
      ColumnDefinition c3 = new ColumnDefinition(); c3.Width = new GridLength(cSide);
      gr.RowDefinitions.Add(r1); gr.RowDefinitions.Add(r2);
      gr.ColumnDefinitions.Add(c1); gr.ColumnDefinitions.Add(c2); gr.ColumnDefinitions.Add(c3);
    }
  }
}
