/*
 * Shows the scenario's victory status. Each objective appears in either the completed or the
 * active list, a header gives the turn or "Game Over", and the total objective score is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Tactics
{
    /// <summary>
    /// Interaction logic for VictoryWindow.xaml
    /// </summary>
    public partial class VictoryWindow : Window
    {
        /// <summary>
        /// Lists no objectives and always shows the "Game Over" header.
        /// </summary>
        public VictoryWindow()
        {
            InitializeComponent();
            LoadHeaderLabel(0, 0, true);
            DetermineScore();
        }

        public VictoryWindow(int aTurn, bool aIsGameOver)
        {
            InitializeComponent();
            foreach (TacticsLib.VictoryConditionItem vci in TacticsLib.Utility.Work.Victory.Items)
            {
                AddObjectiveToLb(vci);
            }
            LoadHeaderLabel(aTurn, TacticsLib.Utility.Work.mLastTurn, aIsGameOver);
            DetermineScore();
        }

        private void AddObjectiveToLb(TacticsLib.VictoryConditionItem vci)
        {
            // Each objective's picture is loaded from the application's Locations images by its
            // FigureName.
            Rectangle cr = WpfGameLib.RectCanvas.CreateImageRectangle("pack://application:,,,/images", "Locations/" + vci.FigureName + ".png", "obj", 1);
            TacticsLib.Utility.Faction fac = TacticsLib.Utility.SideToFaction(vci.SideValue);
            ObjectiveSummaryUc ue = new ObjectiveSummaryUc(cr, vci.Name, fac, vci.Description, vci.IsSuccess.ToString(), vci.Score);

            // IsCompleted picks the list; IsSuccess is shown as text.
            if (vci.IsCompleted)
                compobjLb.Items.Add(ue);
            else
                actobjLb.Items.Add(ue);
            
        }

        /// <summary>
        /// For example, turn 3 of 10 reads "Turn 3/10 Status" in blue, while game over is shown in
        /// red.
        /// </summary>
        public void LoadHeaderLabel(int aTurn, int aEndTurn, bool aIsGameOver)
        {
            if (aIsGameOver)
            {
                hdrlabel.Content = "Game Over";
                hdrlabel.Foreground = Brushes.Red;
            }
            else
            {
                hdrlabel.Content = "Turn " + aTurn + "/" + aEndTurn +" Status";
                hdrlabel.Foreground = Brushes.Blue;
            }
        }

        private void DetermineScore()
        {
            int score = TacticsLib.Utility.Work.Victory.GetObjectiveScore();
            totalLabelCount.Content = score.ToString();
        }
    }
}
