/*
 * Shows one objective's outcome: Init centres the supplied rectangle in the gc canvas and fills
 * three labels with name and faction, the objective text, and the coloured result with its points.
 * The parameterless constructor leaves the control empty until Init is called.
 */
using NLog;
using System;
using System.Windows.Media;
using System.Windows.Shapes;
using TacticsLib;
using WpfGameLib;

namespace Tactics
{
    /// <summary>
    /// Interaction logic for ObjectiveSummaryUc.xaml
    /// </summary>
    public partial class ObjectiveSummaryUc
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public ObjectiveSummaryUc()
        {
            InitializeComponent();
        }

        public ObjectiveSummaryUc(Rectangle aImageRect, String aName, TacticsLib.Utility.Faction aFaction,
            String aObjective, String aResult, Int32 aPoints)
        {
            InitializeComponent();
            // Only this constructor fixes the width at 700.
            Width = 700;

            Init(aImageRect, aName, aFaction,
            aObjective, aResult, aPoints);
        }

        public void Init( Rectangle aImageRect, String aName, TacticsLib.Utility.Faction aFaction,
            String aObjective, String aResult, Int32 aPoints)
        {
            gc.Children.Add(aImageRect);
            // Example: gc width 100 and image width 60 give x = 20; the int cast drops fractions,
            // and a larger image gives a negative offset.
            int x = (int)( (gc.Width - aImageRect.Width) / 2);
            int y = (int)((gc.Height - aImageRect.Height) / 2);
            RectCanvas.SetPosition(aImageRect, x, y);
            line1.Content = aName + "  (" + aFaction + ")";
            line2.Content = aObjective;
            // The match is exact and case-sensitive, so "success" or null falls through to blue.
            if (aResult == "SUCCESS")
            {
                line3.Foreground = Brushes.Green;
            }
            else if (aResult == "FAIL")
            {
                line3.Foreground = Brushes.Red;
            }
            else
            {
                line3.Foreground = Brushes.Blue;
            }
            line3.Content = aResult + "   ---   " + aPoints + " points";

        }
    }
}
