/*
 * Starts a new game from a scenario: CreateRandomGame copies the given WorkingValues and replaces
 * its victory condition, variations, events, turn and players. The variations are also stored in
 * the shared Utility.Work so other code sees the same set. Events come from a short list of
 * EventSort entries, and AddEventToList schedules each one at a turn and then advances the turn by
 * a random step.
 */
using System.Collections.Generic;
using NLog;

namespace TacticsLib {
  public class RandomGame {
    private static Logger logger = LogManager.GetCurrentClassLogger();


    public static WorkingValues CreateRandomGame(WorkingValues aFromScen) {
      RandomGame rg = new RandomGame();
      return rg.NewGame(aFromScen);
    }

    private WorkingValues NewGame(WorkingValues aFromScen) {
      WorkingValues wv = new WorkingValues(aFromScen);
      wv.Victory = new VictoryCondition();
      wv.Variations = VariationList.CreateVariationsByGameNumber();
      Utility.Work.Variations = wv.Variations;
      AddEvents(wv.Events);
      wv.mTurn = 1;
      wv.Players = PlayerList.CreatePlayers();
      return wv;
    }

    public enum EventType {
      ADD_USSPY,
      SOV_ARMOR,
      PARIS
    }
    public class EventSort {
      public EventType Ev { get; set; }
      public int Score { get; set; }
      public override string ToString() {
        return "Ev="+Ev+", Score="+Score;
      }
    }

    private int AddEvents(EventList aEvents) {
      // Clearing the list first keeps events from an earlier game from stacking up.
      aEvents.Reset();
      List<EventSort> startEvents; List<EventSort> firstGameEvents = FirstGameEvents(out startEvents);
      // The start events (the Paris objective) go first.
      firstGameEvents.InsertRange(0, startEvents);
      int i, turn = 1;
      for (i = 0; i < firstGameEvents.Count; i++) {
        turn = 1;
        AddEventToList(firstGameEvents[i], ref turn, aEvents);
      }
      return turn + 7;
    }

    private void AddEventToList(EventSort eventSort, ref int turn, EventList aEvents) {
      EventType et = eventSort.Ev;
      switch (et) {
        // Only PARIS adds items to the list, but every type still draws a random turn step.
        case EventType.PARIS : AddParisEvents(aEvents, turn); break;
        case EventType.ADD_USSPY : break;
        case EventType.SOV_ARMOR : break;
      }
      int incrTurn = NextTurnIncrement(et);
      turn += incrTurn;
    }

    private int NextTurnIncrement(EventType et) {
      bool allied = et == EventType.ADD_USSPY;
      // Next(100) gives 0 to 99. A roll of 51-99 gives a step of 2, 26-50 gives 3 except for
      // ADD_USSPY, and anything else gives 1; for example, a roll of 40 gives 3 for PARIS but 1
      // for ADD_USSPY.
      int rndInt = Utility.rnd.Next(100);
      int intVal;
      if (rndInt > 50) intVal = 2; else if (rndInt > 25 && !allied) intVal = 3; else intVal = 1;
      return intVal;
    }

    private void AddParisEvents(EventList aEvents, int aTurn) {
      EventItem eitem; string objName = "Paris";
      AddObjectiveEvent(aEvents, objName, Utility.Side.OTHER, "Paris", aTurn, "Paris", "Conquer", "Liberate the French capital to support the war effort.");
      // The removal fires seven turns after the objective appears, so an objective added at turn 1
      // is removed at turn 8.
      eitem = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.OTHER, false, aTurn + 7, objName, "", 0, null,
                            "Hope in Paris is lost.", objName, VictoryConditionItem.VictoryType.ALLIED_ONLY);
      aEvents.AddItem(eitem);
    }

    public static void AddObjectiveEvent(EventList aEvents, string aObjName, Utility.Side aSide, string aFigureName, int aStartTurn, string aLocName, string aCondition, string aDesc) {
      EventItem eitem = new EventItem(EventItem.EType.ADDOBJECTIVE, aSide, false, aStartTurn, aLocName, aCondition, 0, null, aDesc, "", VictoryConditionItem.VictoryType.ALLIED_ONLY);
      aEvents.AddItem(eitem);
    }

    private List<EventSort> FirstGameEvents(out List<EventSort> aStartEvents ) {
      aStartEvents = new List<EventSort>();
      // Paris is the only start event, and the ADD_USSPY entry gets a random score from 10 to 39.
      aStartEvents.Add(new EventSort() { Ev = EventType.PARIS, Score = 2 });
      return new List<EventSort>() {
        new EventSort() { Ev = RandomGame.EventType.ADD_USSPY, Score = Utility.rnd.Next(30) + 10 }
      };
    }
  }
}
