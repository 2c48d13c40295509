/*
 * Builds and runs a scripted tutorial as a Unity coroutine. StartTutorial calls SetupTutorial,
 * which reads the saved CurrentLesson step. It queues the linear lessons still ahead into
 * m_lessons and the contextual groups not yet seen into m_contextualLessons. DoTutorial then plays
 * the linear lessons in order and afterwards polls the contextual groups until all report
 * completion. Each lesson is a TutorialEvent of TutorialMessage objects whose queued
 * TutorialAction entries toggle screen targets, save tutorial steps, log events or name private
 * setters of this class. Other code reads the result through IsInLesson, IsFinished,
 * GetCurrentOpponent, IsPathDraggingEnabled, GetNumTanksToBuild, GetContextItems and Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------------------------------------
public class TutorialController : MonoBehaviour
{
    //------------------------------------------------------------------
    const int TUTORIAL_VERSION = 1;

    //------------------------------------------------------------------
    public List<TutorialEvent> m_lessons = new List<TutorialEvent>();
    /// <summary>
    /// Each array here is one contextual group. Its events run in array order, and the group counts
    /// as done only when every event in it reports SuccessfullyCompleted. DoTutorial looks at these
    /// groups only after every linear lesson in m_lessons has run or been skipped.
    /// </summary>
    public List<TutorialEvent[]> m_contextualLessons = new List<TutorialEvent[]>();
    /// <summary>
    /// Rebuilt by CreateResetTutorialMessage on every setup and started by DoTutorial alongside the
    /// lesson loop. It has one textless message whose actions put the shop, the hidden UI targets,
    /// the opponent and path dragging back to their usable values.
    /// </summary>
    TutorialEvent m_resetEvent;
    /// <summary>
    /// True for the whole linear phase, including frames spent waiting on a lesson's wait
    /// conditions. In the contextual phase it is true only while a group that has passed its first
    /// gate is waiting or playing.
    /// </summary>
    bool m_isInLesson = false;
    /// <summary>
    /// Cleared when DoTutorial starts and set once the linear lessons are all done, before the
    /// contextual groups are polled. IsFinished returns it, so it is already true while contextual
    /// groups are still running.
    /// </summary>
    bool m_tutorialFinished = false;
    /// <summary>
    /// Read by GetContextItems to decide whether 2 is added to the mask it clears. It changes only
    /// through the EnableFactoryBuildButton and DisableFactoryBuildButton actions that lesson
    /// messages queue.
    /// </summary>
    bool m_enableFactoryBuildButton = true;
    /// <summary>
    /// -1 means no opponent is set. SetFirstQuickMatchOpponent stores 1 and
    /// SetSecondQuickMatchOpponent stores 0. The reset event, the results of each scripted battle
    /// and the base-placement intro all clear it back to -1.
    /// </summary>
    int m_currentOpponent = -1;
    /// <summary>
    /// Starts true. The intro and revenge lessons turn it off, and the revenge success message, the
    /// later quick-match and rivals intros and the reset event turn it back on.
    /// </summary>
    bool m_pathDraggingEnabled = true;
 
    /// <summary>
    /// The unit count the lessons ask for.
    /// </summary>
    const int m_tanksRequired = 5;

    //------------------------------------------------------------------
    static TutorialController g_instance = null;

    //------------------------------------------------------------------
    void Awake()
    {
        // Keeps a static reference to the controller that awoke most recently, for Instance() to
        // return. If several controllers exist, the last Awake wins.
        g_instance = this;
    }

    //------------------------------------------------------------------
    public void StartTutorial()
    {
        // Stops any earlier run first, including the reset-event coroutine and the lesson Run
        // coroutines started from this component. Without this, restarting could leave two loops
        // walking the same lists.
        StopAllCoroutines();
        // Setup has to finish before DoTutorial starts, because setup clears and refills the two
        // lists that DoTutorial reads.
        SetupTutorial();
        StartCoroutine(DoTutorial());
    }

    //------------------------------------------------------------------
    public void StopTutorial()
    {
        // Only the coroutines stop. m_isInLesson, m_tutorialFinished, the opponent and the other
        // flags keep the values they had at that moment.
        StopAllCoroutines();
    }
    
    //------------------------------------------------------------------
    public bool IsInLesson()
    {
        // Stays true while the linear loop is waiting on a lesson's wait conditions, not just
        // while a lesson's Run coroutine is active.
        return m_isInLesson;
    }

    //------------------------------------------------------------------
    public int GetCurrentOpponent()
    {
        // Returns -1 outside the two scripted battles. Otherwise it returns the value that
        // SetFirstQuickMatchOpponent or SetSecondQuickMatchOpponent stored through a lesson
        // action.
        return m_currentOpponent;
    }

    //------------------------------------------------------------------
    public bool IsPathDraggingEnabled()
    {
        // Reflects the last DisablePathDragging or EnablePathDragging action that a lesson message
        // carried. It is true before any lesson has run.
        return m_pathDraggingEnabled;
    }

    //------------------------------------------------------------------
    public int GetNumTanksToBuild()
    {
        // Returns the same constant that every TutorialConditionHasUnits and TutorialGoalUnits in
        // this class is built with. A UI showing this number therefore matches what those lessons
        // check.
        return m_tanksRequired;
    }

    //------------------------------------------------------------------
    void SetupTutorial()
    {
        // Clearing both lists means a second StartTutorial rebuilds the queue from the current
        // saved progress instead of appending another copy of every lesson.
        m_lessons.Clear();
        m_contextualLessons.Clear();

        // The reset event is built before the old-profile check. Even a profile that gets no
        // lessons still has the defaults put back when DoTutorial starts.
        CreateResetTutorialMessage();

        // A profile counts as old when CurrentLesson or TutorialVersion is missing, or when the
        // version differs from TUTORIAL_VERSION. Such a profile gets no linear and no contextual
        // lessons. DoTutorial then runs only the reset event, loops over zero lessons, finds the
        // contextual list empty and ends after one frame.
        if(IsOldProfile())
        {
            return;
        }

       // Indexing CurrentLesson directly cannot hit a missing key, because IsOldProfile has
       // already returned true in that case. The value is whatever a TutorialActionTutorialStep
       // last saved, converted with Convert.ToInt32.
       int currentLesson = Convert.ToInt32(PlayerData.GetBaseData().GetTutorialSteps()["CurrentLesson"]);

       DebugUtils.LogKim("TUTORIAL: resuming at lesson " + currentLesson);

       // Each check queues a lesson while the saved step is below its threshold. From the salvage
       // lesson onward, each lesson's first message saves a CurrentLesson one less than its own
       // threshold, so a player who quits mid-lesson resumes at that lesson. Example: BuildTurret
       // is queued when the value is below 5 and saves 4 as it starts. A saved 4 therefore skips
       // the first four adders and starts again at BuildTurret.
       if(currentLesson < 1)
           AddLessonPlayIntro();
       if(currentLesson < 2)
           AddLessonRevengeAttack();
       if(currentLesson < 3)
           AddLessonRepairBase();
       if(currentLesson < 4)
           AddLessonCollectSalvage();
       if(currentLesson < 5)
           AddLessonBuildTurret();
       if(currentLesson < 6)
           AddLessonFinishTurret();
       if(currentLesson < 7)
           AddLessonBuildTanks();
       if(currentLesson < 8)
           AddLessonFirstQuickMatch();

       if(currentLesson < 9)
           AddLessonCollectOil();

       if(currentLesson < 10)
           AddLessonBuildGarrison();
       if(currentLesson < 11)
           AddLessonFinishGarrison();

       if(currentLesson < 12)
           AddLessonBuildMoreTanks();
       if(currentLesson < 13)
           AddLessonRivals();

       if(currentLesson < 14)
           AddLessonBasePlacement();

       if(currentLesson < 15)
           AddLessonBuildTankFactory();
       if(currentLesson < 16)
           AddLessonSpeedUpConstruction();

       if(currentLesson < 17)
           AddLessonBuildOilFarm();
       if(currentLesson < 18)
           AddLessonFinishOilFarm();

       if(currentLesson < 19)
           AddLessonBuildOilSilo();

       // The epilogue saves CurrentLesson as 1000, which is above every threshold here (the
       // highest is 20). After it has run, a later setup queues no linear lessons, only the
       // contextual groups whose keys are not yet saved.
       if(currentLesson < 20)
           AddLessonEpilogue();

       // Contextual groups are queued whatever the saved lesson number is. Each adder returns
       // early when its own Contextual_ key already exists in the saved tutorial steps, so a group
       // that reached its key-saving message is not queued again on the next setup.
       AddContextualLessonLeaderboard();
       AddContextualLessonBeenAttacked();
       AddContextualLessonReachedUnitLimit();
       // This adder adds two independent single-event groups. Both are guarded by the one
       // Contextual_Airstrike key, which is saved only by the last message of the second group.
       AddContextualLessonAirstrike();
       AddContextualLessonGarrisonEmpty();
       AddContextualLessonResearchLabs();
       AddContextualLessonFirstLoss();
       AddContextualLessonHigherLevelBase();
       AddContextualLessonArtilleryTower();
   }

   //------------------------------------------------------------------
   System.Collections.IEnumerator DoTutorial()
   {
       // Set before the loop, so callers see the tutorial as active even while the first lesson's
       // wait conditions are unmet.
       m_isInLesson = true;
       m_tutorialFinished = false;

       // The reset event is started but not yielded on, so it runs beside the lesson loop rather
       // than strictly before the first lesson.
       StartCoroutine(m_resetEvent.Run());

       // Lessons run strictly in list order. The next one is not examined until the previous one's
       // Run coroutine has finished or it was skipped.
       for (int l = 0; l < m_lessons.Count; ++l)
       {
           // The skip check happens when the loop reaches the lesson, not during setup. Skip
           // conditions such as already owning enough units are therefore judged against the game
           // state at that moment.
           if (m_lessons[l].ShouldEventBeSkipped())
               DebugUtils.LogKim("TUTORIAL: skipping lesson " + l);
           else
           {
               // Yielding a plain value such as 0 from a Unity coroutine resumes it on the next
               // frame, so this polls once per frame. A lesson whose wait conditions never become
               // true holds back every lesson after it.
               while(m_lessons[l].AreWaitConditionsMet() == false)
                   yield return 0;

               // Yielding the coroutine returned by StartCoroutine suspends this loop until the
               // lesson's Run enumerator completes.
               yield return StartCoroutine(m_lessons[l].Run());
           }
       }
       // Reached only after every linear lesson has run or been skipped. From here on,
       // m_isInLesson is true only while a contextual group is actively being played.
       m_isInLesson = false;
       m_tutorialFinished = true;

       // Each pass of this loop checks all groups. It ends only when a full pass finds every group
       // complete, so with no groups queued it exits after its first one-frame yield.
       bool contextualsComplete = false;
       while(contextualsComplete == false)
       {
           contextualsComplete = true;
           foreach(TutorialEvent[] lesson in m_contextualLessons)
           {
               bool complete = true;
               // The &= keeps the flag true only if every event in the group has succeeded. A
               // single unfinished event marks the whole group unfinished.
               foreach(TutorialEvent lessonEvent in lesson)
                   complete &= lessonEvent.SuccessfullyCompleted();
               if(!complete)
               {
                   contextualsComplete = false;
                   // The unfinished group is walked from its first event. Events that already
                   // succeeded are not rerun, but the loop still waits on their wait conditions
                   // before passing them.
                   for(int t=0;t<lesson.Length;++t)
                   {
                       TutorialEvent lessonEvent = lesson[t];
                       // Only the first event gates the group. If it is not ready, the group is
                       // left for this pass and the next group is checked. Once it is ready, later
                       // events are waited on in place, so the contextual loop stays inside this
                       // group until each remaining event's wait conditions hold.
                       if(lessonEvent.AreWaitConditionsMet() == false && t==0)
                           break;
                       // Set before waiting, so it is also true while the loop waits on later
                       // events of a started group, not only while one plays.
                       m_isInLesson = true;
                       while(lessonEvent.AreWaitConditionsMet() == false)
                           yield return 0;
                       // An event that already succeeded, in an earlier pass or earlier in this
                       // one, is not played a second time.
                       if(!lessonEvent.SuccessfullyCompleted())
                           yield return StartCoroutine(lessonEvent.Run());
                       m_isInLesson = false;
                   }
               }
           }
           // One frame between passes, so checking every group again does not repeat within a
           // single frame.
           yield return 0;
       }

       DebugUtils.LogKim("TUTORIAL: ending contextuals");
   }

   //------------------------------------------------------------------
   void CreateResetTutorialMessage()
   {
       // A new reset event is built on every setup. It only gets the intro message below, with no
       // goals, skip conditions or wait conditions.
       m_resetEvent = new TutorialEvent(null);
       // Textless message that carries only actions. SetUnlockedShopOptionsAll and
       // ShowUnwantedTutorialButtons put every shop entry and hidden UI target back before the two
       // controller setters are named.
       TutorialMessage message = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);

       SetUnlockedShopOptionsAll(message);
       ShowUnwantedTutorialButtons(message);
       // ClearCurrentOpponent and EnablePathDragging are private, and nothing in this class calls
       // them directly. They are reached only through method-name strings in TUTORIAL_CONTROLLER
       // actions like these, so renaming one means changing every such string.
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "ClearCurrentOpponent"));
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "EnablePathDragging"));

       m_resetEvent.m_introMessages.Add(message);
   }

   //------------------------------------------------------------------
   void AddLessonPlayIntro()
   {
       // The intro event has a single textless message. It records the Intro phase, logs the start
       // of 1_Intro, hides the optional UI, shows the infinite gems display, ensures units and
       // turns off path dragging.
       TutorialEvent lesson = new TutorialEvent("TutorialIntro");

       TutorialMessage message = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       // Saving CurrentPhase as Intro is what lets AddLessonRevengeAttack queue its events on a
       // later setup. Any other saved phase makes that adder return early.
       message.AddAction(new TutorialActionTutorialStep("CurrentPhase", "Intro"));
       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "1_Intro"));
       
       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, true);

       // The unit array has one element holding the TankType default value, and the count is the
       // literal 5 rather than m_tanksRequired. Changing that constant does not change this
       // action.
       message.AddAction(new TutorialActionEnsureUnits(new TankDefinition.TankType[1], 5));
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "DisablePathDragging"));
       lesson.m_introMessages.Add(message);

       m_lessons.Add(lesson);
   }

   //------------------------------------------------------------------
   void AddLessonRevengeAttack()
   {
       //Check if we should skip this lesson
       if (PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("CurrentPhase")
            && PlayerData.GetBaseData().GetTutorialSteps()["CurrentPhase"] as string != "Intro")
       {
           // Checked once during setup. If a phase is saved and it is not the string Intro, none
           // of the three revenge events are queued. A missing key keeps them; a value that is not
           // a string becomes null through as, compares unequal and so also skips them.
           return;
       }

       // First of three events. Its intro messages move from the base to the attack screen, the
       // factory spawn point and back to the base camera. No success goals are added to it here.
       TutorialEvent lesson = new TutorialEvent("AttackEnemyBase");
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Revenge_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.

       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "1_Intro"));
       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "2_Revenge"));
       // Dragging is turned off for this scripted battle. It is turned back on only by success1 in
       // the third event, after the results screen.
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "DisablePathDragging"));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Revenge_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.BUILDING, "BASE", null, null), null));
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Revenge_Intro3"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null));
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Revenge_Intro4"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SCREEN, "AttackEnemyBase", "TankReserveV3", "Background"), null));
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Revenge_Intro5"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SPAWN_POINT, "Factory", null, null), new TutorialCamera(TutorialCamera.eType.SPAWN_POINT, null)));
       TutorialMessage baseCameraMessage = new TutorialMessage(Localization.Get("TEXT_Tutorial_Revenge_Intro6"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, new TutorialCamera(TutorialCamera.eType.BUILDING, "BASE"));

       HideUnwantedTutorialButtons(baseCameraMessage);
       ShowGemsBalance(baseCameraMessage, true);
       lesson.m_introMessages.Add(baseCameraMessage);

       m_lessons.Add(lesson);

       // revenge lesson
       TutorialEvent lesson2 = new TutorialEvent("AttackBaseResults");

       // This middle event has no messages. Its only goal is ReturnToBase becoming visible on the
       // results screen, which holds the third event back until then.
       lesson2.m_successGoals.Add(new TutorialGoalObjectVisible("AttackBaseResults", "ReturnToBase"));
       m_lessons.Add(lesson2);

       // Uses the same constructor string as the event before it. It saves progress, logs the end
       // of 2_Revenge, turns dragging back on and points the player at ReturnToBaseCentre.
       TutorialEvent lesson3 = new TutorialEvent("AttackBaseResults");

       TutorialMessage success1 = new TutorialMessage( Localization.Get("TEXT_Tutorial_Revenge_Success1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null);
       Hashtable tutorialSteps = new Hashtable();
       // Both keys are saved in one step. Phase Base with lesson 2 means a restart from here
       // begins at AddLessonRepairBase, and the revenge events stay out because the phase is no
       // longer Intro.
       tutorialSteps["CurrentPhase"] = "Base";
       tutorialSteps["CurrentLesson"] = 2;
       success1.AddAction(new TutorialActionTutorialStep(tutorialSteps));
       success1.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "2_Revenge"));
       success1.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "EnablePathDragging"));
       lesson3.m_introMessages.Add(success1);
       lesson3.m_introMessages.Add(new TutorialMessage( Localization.Get("TEXT_Tutorial_Revenge_Success2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "AttackBaseResults", "ReturnToBaseCentre", null), null)); // BottomLeft.
       lesson3.m_successGoals.Add(new TutorialGoalScreen("AttackBaseResults", false));
       lesson3.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Return_To_Base"), 8.0f, null, null);

       m_lessons.Add(lesson3);
   }

   //------------------------------------------------------------------
   void AddLessonRepairBase()
   {
       // The repair lesson saves no CurrentLesson of its own. A restart during it still finds the
       // 2 saved after the revenge battle and queues this lesson again.
       TutorialEvent lesson = new TutorialEvent("RepairBase");
       lesson.m_skipConditions.Add(new TutorialConditionBaseIsDamaged(false));
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Repair_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SCREEN, "RepairBase", "RepairButton", null), null); // TopLeft.

       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, true);

       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "3_Repair"));
       lesson.m_introMessages.Add(message);
       lesson.m_successGoals.Add(new TutorialGoalScreen("ViewBase", true));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Repair_Base"), 5.0f, null, null);

       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
        successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "3_Repair"));
       lesson.m_successMessages.Add(successMessage);

       m_lessons.Add(lesson);
   }

   //------------------------------------------------------------------
   void AddLessonCollectSalvage()
   {
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       lesson.m_skipConditions.Add(new TutorialConditionHasSalvage(false));
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Salvage_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SALVAGE, "MetalSalvagePickup", null, null), null); // BottomLeft.

       // Saves 3 on the first message and 4 in the success message below. Quitting before the
       // salvage is claimed replays this lesson; quitting after it resumes at BuildTurret.
       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 3));

       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, true);
       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "4_Salvage"));
       lesson.m_introMessages.Add(message);
       lesson.m_successGoals.Add(new TutorialGoalHasClaimedSalvage());
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Salvage"), 5.0f, "ViewBase", null);

       TutorialMessage successMessage = new TutorialMessage(string.Empty, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       successMessage.AddAction(new TutorialActionTutorialStep("CurrentLesson", 4));
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "4_Salvage"));
       lesson.m_successMessages.Add(successMessage);

       m_lessons.Add(lesson);
   }

   //------------------------------------------------------------------
   void AddLessonBuildTurret()
   {
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       lesson.m_skipConditions.Add(new TutorialConditionHasBuilding(eBuildingType.ANTI_TANK_TOWER, true));
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Turret_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.

       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 4));
       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "5_BuildTurret"));

       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, true);
       // Only the defences section and its Turret entry stay usable. Every other shop section and
       // entry is put into tutorial mode until the success message calls
       // SetUnlockedShopOptionsAll.
       SetUnlockedShopOption(message, "ShopDefences", "Turret");
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Turret_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "Shop", null), null)); // BottomLeft.
       lesson.m_successGoals.Add(new TutorialGoalConstruction("ANTI_TANK_TOWER_LV0"));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Build_Turret"), 5.0f, "ViewBase", new TutorialConditionIsAtScreen("ViewBase", false));

       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       SetUnlockedShopOptionsAll(successMessage);
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "5_BuildTurret"));

       lesson.m_successMessages.Add(successMessage);

       // wait a bit to make placement further to the right
       TutorialEvent waitEvent1 = new TutorialEvent("ViewBase");
       // This one-second wait is added to m_lessons before the turret lesson itself, so it plays
       // first.
       waitEvent1.m_successGoals.Add(new TutorialGoalTimeElapsed(1.0f));
       m_lessons.Add(waitEvent1);

       m_lessons.Add(lesson);
   }

   //------------------------------------------------------------------
   void AddLessonFinishTurret()
   {
       // Decided at setup time from the building inventory. Once the inventory holds any anti-tank
       // tower, the finish-turret lesson is not queued at all, whatever step is saved.
       if(PlayerData.GetBuildingInventory().m_antiTankTowers.Count == 0)
       {
           TutorialEvent lesson = new TutorialEvent("ViewBase");
           TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Turret_Finish_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "ContextMenu", "FinishButton"), null); // TopLeft.

           message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 5));

           // Names ConstructionMapObject.OnClick on the ANTI_TANK_TOWER_LV0 construction, so the
           // lesson triggers that object itself before its arrow points at the context menu's
           // FinishButton.
           message.AddAction(new TutorialAction(TutorialAction.eType.CONSTRUCTION, "ANTI_TANK_TOWER_LV0", null, null, typeof(ConstructionMapObject), "OnClick"));

           HideUnwantedTutorialButtons(message);
           ShowGemsBalance(message, true);

           message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "5_FinishTurret"));
           lesson.m_introMessages.Add(message);

           lesson.m_successGoals.Add(new TutorialGoalBuilding(eBuildingType.ANTI_TANK_TOWER, 0, 1));
           lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Finish_Turret"), 5.0f, "ViewBase", null); // TopLeft.

           TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
        successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "5_FinishTurret"));
           lesson.m_successMessages.Add(successMessage);

           m_lessons.Add(lesson);
       }
   }

   //------------------------------------------------------------------
   void AddLessonBuildTanks()
   {
       // Five events make up this lesson: go to the factory, choose a unit, press build, pay, then
       // return to the base screen. The first four are skipped once the player already has
       // m_tanksRequired units of the three listed types.
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       TutorialMessage message;
       {
           lesson.m_skipConditions.Add(new TutorialConditionHasUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));

           message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Factory_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, null, null); // BottomRight.

           message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 6));

           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));
           message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "6_BuildTanks"));
           HideUnwantedTutorialButtons(message);
           ShowGemsBalance(message, true);

           // Queued after the DisableFactoryBuildButton entry that HideUnwantedTutorialButtons
           // added to this same message. The two entries turn m_enableFactoryBuildButton off and
           // then on again.
           message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "EnableFactoryBuildButton"));
           lesson.m_introMessages.Add(message);
           lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Factory_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.BUILDING, "TANK_FACTORY", null, null), new TutorialCamera(TutorialCamera.eType.BUILDING, "TANK_FACTORY")));
           lesson.m_successGoals.Add(new TutorialGoalScreen("TankFactory", true));
           lesson.m_successGoals.Add(new TutorialGoalUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
           lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Build_Tanks"), 5.0f, "ViewBase", null);
           m_lessons.Add(lesson);
       }
       {
           //press the custom select button
           TutorialEvent lesson2 = new TutorialEvent("TankFactory");
           lesson2.m_skipConditions.Add(new TutorialConditionHasUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
           // The second skip condition also drops the select and build steps while tanks are
           // already being built, which leaves only the pay step.
           lesson2.m_skipConditions.Add(new TutorialConditionBuildingTanks());
           message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Tanks_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "TankFactory", "UnitSelection", "0"), null); // BottomRight.
           // The factory BackButton is made inactive here. It stays that way until the final
           // event's success message makes it active again.
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TankFactory", "BackButton", null, typeof(TutorialTarget), "MakeInactive"));
           lesson2.m_introMessages.Add(message);
           lesson2.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Tanks_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "TankFactory", "UnitSelection", "0"), null)); // BottomRight.
           lesson2.m_successGoals.Add(new TutorialGoalObjectVisible("TankFactory", "BuildButton"));
           lesson2.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Queue_Tanks"), 4.0f, "TankFactory", null);

           m_lessons.Add(lesson2);
       }
       {
           //press the build button
           TutorialEvent lesson3 = new TutorialEvent("TankFactory");
           lesson3.m_skipConditions.Add(new TutorialConditionHasUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
           lesson3.m_skipConditions.Add(new TutorialConditionBuildingTanks());
           lesson3.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Tanks_Intro3"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "TankFactory", "BuildButton", null), null));
           lesson3.m_successGoals.Add(new TutorialGoalBuildingTanks(1, true));
           lesson3.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Build_5_Tanks"), 5.0f, null, null);

           m_lessons.Add(lesson3);
       }

       // pay lesson
       TutorialEvent lesson4 = new TutorialEvent("TankFactory");
       lesson4.m_skipConditions.Add(new TutorialConditionHasUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       // The pay message has no text, only an arrow at PayButton. Its action makes the busy
       // dialog's CancelButton inactive, so the player cannot back out of paying.
       TutorialMessage message3 = new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "TankFactory", "PayButton", null), null); // BottomRight.

       message3.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TankFactory", "BUSY", "CancelButton", typeof(TutorialTarget), "MakeInactive"));

       lesson4.m_introMessages.Add(message3);
       

       lesson4.m_successGoals.Add(new TutorialGoalUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       lesson4.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Build_5_Tanks"), 5.0f, null, null);

       m_lessons.Add(lesson4);
       // lesson to put us back at the main screen
       TutorialEvent lesson5 = new TutorialEvent("TankFactory");
       // This closing event has no intro and no goals, only a success message. That message
       // reactivates BackButton and CancelButton, clicks BackButton through
       // UIButtonMessage.OnClick on its Button child, and logs the end of 6_BuildTanks.
       lesson5.m_skipConditions.Add(new TutorialConditionIsAtScreen("ViewBase", false));
       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.BR, null, null);
       successMessage.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TankFactory", "BackButton", null, typeof(TutorialTarget), "MakeActive"));
       successMessage.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TankFactory", "BUSY", "CancelButton", typeof(TutorialTarget), "MakeActive"));
       successMessage.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TankFactory", "BackButton", "Button", typeof(UIButtonMessage), "OnClick"));
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "6_BuildTanks"));
       lesson5.m_successMessages.Add(successMessage);
       m_lessons.Add(lesson5);
   }

   //------------------------------------------------------------------
   void AddLessonFirstQuickMatch()
   {
       // First quick match. The player is pointed at the attack button, the quick-match button and
       // the target overview's attack button, then two scripted battle events and the results
       // screen follow.
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_QuickMatch_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, null, null); // BottomRight.
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));
       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, true);
       // These two MakeActive entries come after HideUnwantedTutorialButtons made BottomLeft and
       // 2_QuickMatch inactive on the same message. They are the only targets of that group
       // switched back on.
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "BottomLeft", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "2_QuickMatch", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 7));
       // Stores 1 in m_currentOpponent for this battle. battle3's results message clears it back
       // to -1.
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "SetFirstQuickMatchOpponent"));
       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "7_QuickMatch"));
       // Unlike the intro, this uses the three listed unit types with m_tanksRequired as the
       // count.
       message.AddAction(new TutorialActionEnsureUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "EnablePathDragging"));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_QuickMatch_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, null, null)); // BottomRight.
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_QuickMatch_Intro3"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "AttackButton", null), null)); // BottomRight.
       lesson.m_successGoals.Add(new TutorialGoalObjectVisible("ViewBase", "2_QuickMatch"));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Press_Attack"), 7.0f, "ViewBase", null);
       m_lessons.Add(lesson);

       TutorialEvent lesson2 = new TutorialEvent("ViewBase");
       lesson2.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_QuickMatch_Intro4"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "2_QuickMatch", null), null)); // BottomRight.
       lesson2.m_successGoals.Add(new TutorialGoalScreen("TargetBaseOverview", true));
       lesson2.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Press_Quick_Match"), 7.0f, "ViewBase", null);

       m_lessons.Add(lesson2);
       TutorialEvent lesson3 = new TutorialEvent("TargetBaseOverview");
       lesson3.m_introMessages.Add(new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "TargetBaseOverview", "AttackButton", null), null));
       lesson3.m_successGoals.Add(new TutorialGoalScreen("AttackEnemyBase", true));
       lesson3.m_successGoals.Add(new TutorialGoalScreen("BusyTransactionDialog", true));
       lesson3.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Start_Battle"), 5.0f, "TargetBaseOverview", null);
       m_lessons.Add(lesson3);

       // quick match battle
       TutorialEvent battle = new TutorialEvent("AttackEnemyBase");
       // Textless message whose actions only hide the optional UI again and show infinite gems
       // once the battle screen is reached.
       TutorialMessage battleIntroMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       HideUnwantedTutorialButtons(battleIntroMessage);
       ShowGemsBalance(battleIntroMessage, true);
       battle.m_introMessages.Add(battleIntroMessage);
       m_lessons.Add(battle);

       TutorialEvent battle2 = new TutorialEvent("AttackEnemyBase");
       TutorialMessage battleIntroMessage2 = new TutorialMessage(Localization.Get("TEXT_Tutorial_QuickMatch_Intro5"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft

       HideUnwantedTutorialButtons(battleIntroMessage2);
       ShowGemsBalance(battleIntroMessage2, true);
       battle2.m_introMessages.Add(battleIntroMessage2);
       battle2.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_QuickMatch_Intro6"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null)); // TopLeft
       m_lessons.Add(battle2);
       TutorialEvent battle3 = new TutorialEvent("AttackBaseResults");

       TutorialMessage battleResultsMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       // Saving 8 here means a restart after this battle resumes at CollectOil, whose own first
       // message saves 8 again.
       battleResultsMessage.AddAction(new TutorialActionTutorialStep("CurrentLesson", 8));
       // Queued on the results screen just before the CollectOil lesson, whose goal checks for
       // 27000 oil.
       battleResultsMessage.AddAction(new TutorialActionFillFarm(eResourceType.OIL));
       battleResultsMessage.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "ClearCurrentOpponent"));
       battleResultsMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "7_QuickMatch"));
       battle3.m_introMessages.Add(battleResultsMessage);
       battle3.m_successGoals.Add(new TutorialGoalObjectVisible("AttackBaseResults", "ReturnToBase"));
       m_lessons.Add(battle3);

       TutorialEvent lesson4 = new TutorialEvent("AttackBaseResults");
       lesson4.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_QuickMatch_Success"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "AttackBaseResults", "ReturnToBaseCentre", null), null)); // BottomLeft
       lesson4.m_successGoals.Add(new TutorialGoalScreen("AttackBaseResults", false));
       lesson4.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Return_To_Base"), 5.0f, null, null);
       m_lessons.Add(lesson4);
   }

   //------------------------------------------------------------------
   void AddLessonCollectOil()
   {
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_CollectOil_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.
       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, true);
       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 8));
       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "8_CollectOil"));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_CollectOil_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.FARMING_UI, "FARM_OIL_LV4", null, null), null)); // BottomLeft.
       lesson.m_successGoals.Add(new TutorialGoalHasResources(eResourceType.OIL, 27000));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Collect_Oil"), 5.0f, "ViewBase", new TutorialConditionIsAtScreen("ViewBase", false));

       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "8_CollectOil"));
       lesson.m_successMessages.Add(successMessage);


       m_lessons.Add(lesson);

       // wait a bit to make next help appear further to the right
       TutorialEvent lesson2 = new TutorialEvent(null);
       lesson2.m_successGoals.Add(new TutorialGoalTimeElapsed(2.0f));
       m_lessons.Add(lesson2);
   }

   //------------------------------------------------------------------
   void AddLessonBuildGarrison()
   {
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Garrison_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.

       HideUnwantedTutorialButtons(message);
       // Only the military section's Garrison entry stays usable. The success message unlocks
       // everything again and clears the context menu.
       SetUnlockedShopOption(message, "ShopMilitary", "Garrison");
       ShowGemsBalance(message, true);
       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 9));

       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "9_BuildGarrison"));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Garrison_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "Shop", null), null)); // BottomLeft.
       lesson.m_successGoals.Add(new TutorialGoalConstruction("GARRISON_LV0"));
       lesson.m_successGoals.Add(new TutorialGoalScreen("RivalsList", true));
       lesson.m_successGoals.Add(new TutorialGoalScreen("TargetBaseOverview", true));
       lesson.m_successGoals.Add(new TutorialGoalScreen("AttackEnemyBase", true));

       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Garrison"), 5.0f, "ViewBase", new TutorialConditionIsAtScreen("ViewBase", false));

       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       SetUnlockedShopOptionsAll(successMessage);
       successMessage.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "9_BuildGarrison"));
       lesson.m_successMessages.Add(successMessage);

       m_lessons.Add(lesson);


       // wait a bit to make next help appear further to the right
       TutorialEvent lesson2 = new TutorialEvent(null);
       lesson2.m_successGoals.Add(new TutorialGoalTimeElapsed(0.5f));
       m_lessons.Add(lesson2);
    }

   //------------------------------------------------------------------
   void AddLessonFinishGarrison()
   {
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       // Textless message. It clicks the GARRISON_LV0 construction through
       // ConstructionMapObject.OnClick and points at the context menu's FinishButton.
       TutorialMessage message = new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "ContextMenu", "FinishButton"), null); // TopLeft.
       message.AddAction(new TutorialAction(TutorialAction.eType.CONSTRUCTION, "GARRISON_LV0", null, null, typeof(ConstructionMapObject), "OnClick"));

       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 10));

       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, true);

       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "10_FinishGarrison"));
       lesson.m_introMessages.Add(message);

       lesson.m_successGoals.Add(new TutorialGoalBuilding(eBuildingType.GARRISON, 0, 3));
       lesson.m_successGoals.Add(new TutorialGoalScreen("RivalsList", true));
       lesson.m_successGoals.Add(new TutorialGoalScreen("TargetBaseOverview", true));
       lesson.m_successGoals.Add(new TutorialGoalScreen("AttackEnemyBase", true));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Garrison_Speedup"), 10.0f, null, null); // TopLeft.

       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "10_FinishGarrison"));
       lesson.m_successMessages.Add(successMessage);


       m_lessons.Add(lesson);



       // wait a bit to make next help appear further to the right
       TutorialEvent lesson2 = new TutorialEvent(null);
       lesson2.m_successGoals.Add(new TutorialGoalTimeElapsed(1.0f));
       m_lessons.Add(lesson2);
   }

   //------------------------------------------------------------------
   void AddLessonBuildMoreTanks()
   {
       // build more tanks lesson
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       // The skip condition and goal match AddLessonBuildTanks. The follow-up select, build and
       // pay events here carry no text, only arrows.
       lesson.m_skipConditions.Add(new TutorialConditionHasUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_BuildMoreTanks_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.BUILDING, "TANK_FACTORY", null, null), new TutorialCamera(TutorialCamera.eType.BUILDING, "TANK_FACTORY")); // BottomLeft.

       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, true);

       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 11));

       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));
       // Same pattern as in AddLessonBuildTanks: enabling the factory button after the hide helper
       // has just queued its disable.
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "EnableFactoryBuildButton"));

       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "11_BuildMoreTanks"));
       lesson.m_introMessages.Add(message);

       lesson.m_successGoals.Add(new TutorialGoalScreen("TankFactory", true));
       lesson.m_successGoals.Add(new TutorialGoalUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Build_More_Tanks"), 7.0f, null, null);

       m_lessons.Add(lesson);

       // press the custom select button
       TutorialEvent lesson2 = new TutorialEvent("TankFactory");
       lesson2.m_skipConditions.Add(new TutorialConditionHasUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       lesson2.m_skipConditions.Add(new TutorialConditionBuildingTanks());
       lesson2.m_introMessages.Add(new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "TankFactory", "UnitSelection", "0"), null)); // BottomRight.
       lesson2.m_successGoals.Add(new TutorialGoalObjectVisible("TankFactory", "BuildButton"));
       lesson2.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Build_More_Tanks"), 7.0f, null, null);

       m_lessons.Add(lesson2);

       // press the build button
       TutorialEvent lesson3 = new TutorialEvent("TankFactory");
       lesson3.m_skipConditions.Add(new TutorialConditionHasUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       lesson3.m_skipConditions.Add(new TutorialConditionBuildingTanks());
       lesson3.m_introMessages.Add(new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "TankFactory", "BuildButton", null), null)); // BottomLeft.
       lesson3.m_successGoals.Add(new TutorialGoalBuildingTanks(1, true));
       lesson3.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Build_More_Tanks"), 7.0f, null, null);

       m_lessons.Add(lesson3);

       // pay lesson
       TutorialEvent lesson4 = new TutorialEvent("TankFactory");
       lesson4.m_skipConditions.Add(new TutorialConditionHasUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       TutorialMessage message3 = new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "TankFactory", "PayButton", null), null); // BottomRight.

       message3.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TankFactory", "BUSY", "CancelButton", typeof(TutorialTarget), "MakeInactive"));

       lesson4.m_introMessages.Add(message3);

       lesson4.m_successGoals.Add(new TutorialGoalUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       lesson4.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Build_More_Tanks"), 7.0f, null, null);
       m_lessons.Add(lesson4);

       // lesson to put us back at the main screen
       TutorialEvent lesson5 = new TutorialEvent("TankFactory");
       lesson5.m_skipConditions.Add(new TutorialConditionIsAtScreen("ViewBase", false));
       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.BR, null, null);
       successMessage.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TankFactory", "BackButton", null, typeof(TutorialTarget), "MakeActive"));
       successMessage.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TankFactory", "BUSY", "CancelButton", typeof(TutorialTarget), "MakeActive"));
       successMessage.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TankFactory", "BackButton", "Button", typeof(UIButtonMessage), "OnClick"));
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "11_BuildMoreTanks"));
       lesson5.m_successMessages.Add(successMessage);
       m_lessons.Add(lesson5);
   }

   //------------------------------------------------------------------
   void AddLessonRivals()
   {
       // quickmatch lesson 2 -- skipping far fetched lesson, and go to rivals directly
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       // Follows the shape of the first quick match, but opens 3_RivalList instead of 2_QuickMatch
       // and picks the second opponent.
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Rivals_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "AttackButton", null), null); // BottomRight.

       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, true);

       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "BottomLeft", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "3_RivalList", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 12));
       // Stores 0 in m_currentOpponent. battle3 at the end of this method clears it back to -1.
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "SetSecondQuickMatchOpponent"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));

       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "12_RivalAttack"));
       message.AddAction(new TutorialActionEnsureUnits(new TankDefinition.TankType[]{TankDefinition.TankType.Tank, TankDefinition.TankType.Scout, TankDefinition.TankType.Artillery}, m_tanksRequired));
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "EnablePathDragging"));
       lesson.m_introMessages.Add(message);

       lesson.m_successGoals.Add(new TutorialGoalObjectVisible("ViewBase", "3_RivalList"));
       lesson.m_successGoals.Add(new TutorialGoalScreen("RivalsList", true));
       lesson.m_successGoals.Add(new TutorialGoalScreen("TargetBaseOverview", true));
       lesson.m_successGoals.Add(new TutorialGoalScreen("AttackEnemyBase", true));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Press_Attack"), 5.0f, "ViewBase", null);

       m_lessons.Add(lesson);

       // quick match lesson 2 : rivals lesson
       TutorialEvent lesson2 = new TutorialEvent(null);
       lesson2.m_skipConditions.Add(new TutorialConditionIsAtScreen("RivalsList", false));
       lesson2.m_skipConditions.Add(new TutorialConditionIsAtScreen("TargetBaseOverview", false));
       lesson2.m_skipConditions.Add(new TutorialConditionIsAtScreen("AttackEnemyBase", false));
       lesson2.m_introMessages.Add(new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "3_RivalList", null), null)); // BottomRight.
       lesson2.m_successGoals.Add(new TutorialGoalScreen("RivalsList", true));
       lesson2.m_successGoals.Add(new TutorialGoalScreen("TargetBaseOverview", true));
       lesson2.m_successGoals.Add(new TutorialGoalScreen("AttackEnemyBase", true));
       lesson2.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Press_Rivals_List"), 5.0f, "ViewBase", null);

       m_lessons.Add(lesson2);

       TutorialEvent lesson3 = new TutorialEvent(null);
       // The only linear lesson given a wait condition. DoTutorial polls it every frame, and no
       // later lesson starts until it holds.
       lesson3.m_waitConditions.Add(new TutorialConditionIsAtScreen("RivalsList", true));
       lesson3.m_skipConditions.Add(new TutorialConditionIsAtScreen("TargetBaseOverview", false));
       lesson3.m_skipConditions.Add(new TutorialConditionIsAtScreen("AttackEnemyBase", false));
       lesson3.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Rivals_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "RivalsList", "AttackButton", null), null)); // BottomRight.
       lesson3.m_successGoals.Add(new TutorialGoalScreen("TargetBaseOverview", true));
       lesson3.m_successGoals.Add(new TutorialGoalScreen("AttackEnemyBase", true));
       lesson3.m_successMessages.Add(new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "TargetBaseOverview", "AttackButton", null), null)); // BottomLeft.
       lesson3.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Start_Battle"), 5.0f, "RivalsList", null);
       m_lessons.Add(lesson3);

       TutorialEvent battle3 = new TutorialEvent("AttackBaseResults");
       TutorialMessage battleResultsMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       Hashtable steps = new Hashtable();
       // Phase ChooseBase and lesson 13 are saved together, so a restart after this battle queues
       // lessons from AddLessonBasePlacement on.
       steps["CurrentPhase"] = "ChooseBase";
       steps["CurrentLesson"] = 13;
       battleResultsMessage.AddAction(new TutorialActionTutorialStep(steps));
       battleResultsMessage.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "ClearCurrentOpponent"));
       battleResultsMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "12_RivalAttack"));
       battle3.m_introMessages.Add(battleResultsMessage);
       battle3.m_successGoals.Add(new TutorialGoalObjectVisible("AttackBaseResults", "ReturnToBase"));
       battle3.m_successGoals.Add(new TutorialGoalScreen("ViewBase", true));

       TutorialMessage message2 = new TutorialMessage(Localization.Get("TEXT_Tutorial_Rivals_Success1"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, null, null);

       // Hides ReturnToBaseCentre on the results screen. The first message of
       // AddLessonBasePlacement shows it again.
       message2.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "AttackBaseResults", "ReturnToBaseCentre", null, typeof(TutorialTarget), "Hide"));
       battle3.m_successMessages.Add(message2);

       TutorialMessage message3 = new TutorialMessage(null, 0f, 0f, TutorialMessage.eAlign.TL, null, null);
       // The last success message switches the game state to ChooseBase. The next queued event,
       // from AddLessonBasePlacement, is built for ChooseBaseLocation.
       message3.AddAction(new TutorialActionGameState(GameStateController.eState.ChooseBase));
       battle3.m_successMessages.Add(message3);
       m_lessons.Add(battle3);
   }

   //------------------------------------------------------------------
   void AddLessonBasePlacement()
   {
       TutorialEvent lesson = new TutorialEvent("ChooseBaseLocation");

       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Base_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.
       // Repeats the ReturnToBaseCentre, opponent and step changes from the rivals battle. A
       // player resuming at lesson 13 never ran those messages in this session and still gets
       // them.
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "AttackBaseResults", "ReturnToBaseCentre", null, typeof(TutorialTarget), "Show"));
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "ClearCurrentOpponent"));
       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "13_ChooseBaseLocation"));
       Hashtable steps = new Hashtable();
       steps["CurrentPhase"] = "ChooseBase";
       steps["CurrentLesson"] = 13;
       message.AddAction(new TutorialActionTutorialStep(steps));

       lesson.m_introMessages.Add(message);
       lesson.m_successGoals.Add(new TutorialGoalBuilding(0));
       TutorialMessage message4 = new TutorialMessage(Localization.Get("TEXT_Tutorial_Base_Success"), 3.0f, 3.0f, TutorialMessage.eAlign.TL, null, null);
       message4.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "13_ChooseBaseLocation"));
       lesson.m_successMessages.Add(message4);
       m_lessons.Add(lesson);
   }

   //------------------------------------------------------------------
   void AddLessonBuildTankFactory()
   {
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_BuildFactory_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.
       HideUnwantedTutorialButtons(message);
       // From here on ShowGemsBalance is called with false, so the real gems label is shown
       // instead of the infinite display.
       SetUnlockedShopOption(message, "ShopMilitary", "TankFactory");
       ShowGemsBalance(message, false);

       Hashtable steps = new Hashtable();
       // The phase goes back to Base together with lesson 14, replacing the ChooseBase phase saved
       // after the rivals battle.
       steps["CurrentPhase"] = "Base";
       steps["CurrentLesson"] = 14;

       message.AddAction(new TutorialActionTutorialStep(steps));
       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "14_BuildFactory"));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_BuildFactory_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "Shop", null), null)); // BottomLeft.
       lesson.m_successGoals.Add(new TutorialGoalConstruction("TANK_FACTORY_LV0"));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Factory"), 6.0f, "ViewBase", new TutorialConditionIsAtScreen("ViewBase", false));

       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       SetUnlockedShopOptionsAll(successMessage);
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "14_BuildFactory"));
       lesson.m_successMessages.Add(successMessage);

       m_lessons.Add(lesson);
   }

   //------------------------------------------------------------------
   void AddLessonSpeedUpConstruction()
   {
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Gems_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "ContextMenu", "FinishButton"), null); // TopLeft.
       message.AddAction(new TutorialAction(TutorialAction.eType.CONSTRUCTION, "TANK_FACTORY_LV0", null, null, typeof(ConstructionMapObject), "OnClick"));

       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, false);

       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 15));

       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "15_FinishFactory"));
       lesson.m_introMessages.Add(message);
       lesson.m_successGoals.Add(new TutorialGoalBuilding(eBuildingType.TANK_FACTORY, 0, 1));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Factory_Speedup"), 6.0f, "ViewBase", new TutorialConditionIsAtScreen("ViewBase", false));

       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "15_FinishFactory"));
       successMessage.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));
       lesson.m_successMessages.Add(successMessage);

       m_lessons.Add(lesson);

       // wait a bit to make next help appear further to the right
       TutorialEvent lesson2 = new TutorialEvent("ViewBase");
       lesson2.m_successGoals.Add(new TutorialGoalTimeElapsed(5));
       m_lessons.Add(lesson2);
   }

   //------------------------------------------------------------------
   void AddLessonBuildOilFarm()
   {
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Farm_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.
       HideUnwantedTutorialButtons(message);
       // Only the resources section's OilFactory entry stays usable until the success message
       // unlocks everything again.
       SetUnlockedShopOption(message, "ShopResources", "OilFactory");
       ShowGemsBalance(message, false);

       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 16));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));
       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "16_BuildOilFarm"));

       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Farm_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "Shop", null), null)); // BottomLeft.
       lesson.m_successGoals.Add(new TutorialGoalConstruction("FARM_OIL_LV0"));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Oil_Farm"), 6.0f, "ViewBase", new TutorialConditionIsAtScreen("ViewBase", false));

       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       SetUnlockedShopOptionsAll(successMessage);
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "16_BuildOilFarm"));
       lesson.m_successMessages.Add(successMessage);

       m_lessons.Add(lesson);
   }

   //------------------------------------------------------------------
   void AddLessonFinishOilFarm()
   {
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       TutorialMessage message = new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "ContextMenu", "FinishButton"), null); // TopLeft.
       HideUnwantedTutorialButtons(message);
       ShowGemsBalance(message, false);
       message.AddAction(new TutorialAction(TutorialAction.eType.CONSTRUCTION, "FARM_OIL_LV0", null, null, typeof(ConstructionMapObject), "OnClick"));

       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 17));

       message.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "17_FinishOilFarm"));
       lesson.m_introMessages.Add(message);

       lesson.m_successGoals.Add(new TutorialGoalBuilding(eBuildingType.FARM, 0, 1));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Oil_Farm_Speedup"), 6.0f, "ViewBase", new TutorialConditionIsAtScreen("ViewBase", false));

       TutorialMessage successMessage = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "17_FinishOilFarm"));
       lesson.m_successMessages.Add(successMessage);
       m_lessons.Add(lesson);

   }

   //------------------------------------------------------------------
   void AddLessonBuildOilSilo()
   {
       // Holds the silo lesson back until the farm building goal is met. It has a skip condition
       // built from TutorialConditionHasBuilding for FARM. Its textless message only hides the
       // optional UI again and shows the real gems balance.
       TutorialEvent waitForFarmLesson = new TutorialEvent("ViewBase");
       waitForFarmLesson.m_skipConditions.Add(new TutorialConditionHasBuilding(eBuildingType.FARM, true));
       TutorialMessage farmWaitMessage = new TutorialMessage(string.Empty, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       HideUnwantedTutorialButtons(farmWaitMessage);
       ShowGemsBalance(farmWaitMessage, false);
       waitForFarmLesson.m_introMessages.Add(farmWaitMessage);

       waitForFarmLesson.m_successGoals.Add(new TutorialGoalBuilding(eBuildingType.FARM, 0, 1));
       waitForFarmLesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Oil_Farm_Speedup"), 6.0f, "ViewBase", new TutorialConditionIsAtScreen("ViewBase", false));
       m_lessons.Add(waitForFarmLesson);

       // Oil Silo
       TutorialEvent lesson = new TutorialEvent(null);
       lesson.m_skipConditions.Add(new TutorialConditionHasBuilding(eBuildingType.SILO, true));
       TutorialMessage message2 = new TutorialMessage(Localization.Get("TEXT_Tutorial_Silo_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "Shop", null), null); // BottomLeft.
       message2.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));

       HideUnwantedTutorialButtons(message2);
       ShowGemsBalance(message2, false);
       // Only the resources section's OilStorage entry stays usable. The success message of this
       // event unlocks the whole shop again.
       SetUnlockedShopOption(message2, "ShopResources", "OilStorage");

       message2.AddAction(new TutorialActionTutorialStep("CurrentLesson", 18));

       message2.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_STARTED, "18_BuildOilSilo"));
       lesson.m_introMessages.Add(message2);
       lesson.m_successGoals.Add(new TutorialGoalConstruction("SILO_OIL_LV0"));
       lesson.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Oil_Silo"), 6.0f, "ViewBase", new TutorialConditionIsAtScreen("ViewBase", false));

       TutorialMessage successMessage = new TutorialMessage(null, 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.
       SetUnlockedShopOptionsAll(successMessage);
       lesson.m_successMessages.Add(successMessage);
       successMessage.AddAction(new TutorialActionLogEvent(TutorialActionLogEvent.eEvent.LESSON_ENDED, "18_BuildOilSilo"));
       successMessage.AddAction(new TutorialAction(TutorialAction.eType.CONSTRUCTION, "SILO_OIL_LV0", null, null, typeof(ConstructionMapObject), "OnClick"));
       m_lessons.Add(lesson);

       // Has no intro. After the one-second goal, its two success messages show the silo texts.
       TutorialEvent lesson2 = new TutorialEvent(null);
       lesson2.m_successGoals.Add(new TutorialGoalTimeElapsed(1.0f));
       TutorialMessage message3 = new TutorialMessage(Localization.Get("TEXT_Tutorial_Silo_Success1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.
       message3.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));

       lesson2.m_successMessages.Add(message3);
       lesson2.m_successMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Silo_Success2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null)); // BottomLeft.
       m_lessons.Add(lesson2);

       TutorialEvent lesson3 = new TutorialEvent("ViewBase");
       lesson3.m_successGoals.Add(new TutorialGoalTimeElapsed(1.0f));
       m_lessons.Add(lesson3);
   }

   //------------------------------------------------------------------
   void AddLessonEpilogue() // End of the tutorial from here on come the contextual lessons.
   {
       // ShowUnwantedTutorialButtons brings back the UI targets that the hide helper switched off,
       // apart from 0_Map. The separate ShowGemsBalance call after it queues the real-balance swap
       // a second time.
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Epilogue_Intro1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.

       ShowUnwantedTutorialButtons(message);
       ShowGemsBalance(message, false);
       message.AddAction(new TutorialActionTutorialStep("CurrentLesson", 1000));

       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Epilogue_Intro2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null)); // BottomLeft
       TutorialMessage message3 = new TutorialMessage(null, 0.0f, 0.0f, TutorialMessage.eAlign.TL, null, null);
       // TutorialFinished is saved in its own textless message after the two epilogue texts, while
       // CurrentLesson 1000 is already saved on the first one.
       message3.AddAction(new TutorialActionTutorialStep("TutorialFinished", 1));
       lesson.m_introMessages.Add(message3);
       m_lessons.Add(lesson);
   }


   //------------------------------------------------------------------
   void AddContextualLessonLeaderboard()
   {
       // The Contextual_Leaderboard key is saved only by the group's last message. Until that
       // message has run, this group is queued again on every setup.
       if(PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_Leaderboard"))
           return;
       TutorialEvent lesson2 = new TutorialEvent("ViewBase");
       // Both wait conditions belong to the first event, so in DoTutorial they gate the whole
       // group.
       lesson2.m_waitConditions.Add(new TutorialConditionIsAtScreen("ViewBase", false));
       lesson2.m_waitConditions.Add(new TutorialConditionReadyForWorldWar());
       TutorialMessage message2 = new TutorialMessage( Localization.Get("TEXT_Tutorial_Leaderboards_Intro1"), 2.0f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "AttackButton", null), null); // BottomRight.

       HideUnwantedTutorialButtons(message2);
       ShowGemsBalance(message2, false);

       message2.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "BottomLeft", null, typeof(TutorialTarget), "MakeActive"));
       message2.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "0_Map", null, typeof(TutorialTarget), "MakeActive"));
       message2.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));
       // QuickAction stays inactive from this message until message3 at the end of the group makes
       // it active again.
       message2.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "QuickAction", null, typeof(TutorialTarget), "MakeInactive"));
       lesson2.m_introMessages.Add(message2);
       lesson2.m_successGoals.Add(new TutorialGoalObjectVisible("ViewBase", "0_Map"));
       lesson2.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Press_Attack"), 8.0f, null, null);

       TutorialEvent lesson3 = new TutorialEvent("ViewBase");
       lesson3.m_introMessages.Add(new TutorialMessage(null, 0.5f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "0_Map", null), null)); // BottomRight.
       lesson3.m_successGoals.Add(new TutorialGoalScreen("LeaderboardScreen", true));
       lesson3.AddReminder( Localization.Get("TEXT_Tutorial_Reminder_Press_Scores"), 8.0f, null, null);

       TutorialEvent lesson4 = new TutorialEvent("LeaderboardPlayers");
       lesson4.m_successGoals.Add(new TutorialGoalTimeElapsed(1.0f));
       lesson4.m_successMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Leaderboards_Success1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null)); // BottomLeft.
       TutorialMessage message3 = new TutorialMessage(Localization.Get("TEXT_Tutorial_Leaderboards_Success2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.
       message3.AddAction(new TutorialActionTutorialStep("Contextual_Leaderboard", 1));

       ShowUnwantedTutorialButtons(message3);
       message3.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "QuickAction", null, typeof(TutorialTarget), "MakeActive"));
       lesson4.m_successMessages.Add(message3);
       // Three events in one group. Once the first event's wait conditions hold, DoTutorial plays
       // the next two straight after it in its inner loop.
       m_contextualLessons.Add(new TutorialEvent[]{lesson2, lesson3, lesson4});
   }

   //------------------------------------------------------------------
   void AddContextualLessonBeenAttacked()
   {
       if(PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_BeenAttacked"))
           return;
       TutorialEvent lesson = new TutorialEvent("YouHaveBeenAttackedV2");
       lesson.m_waitConditions.Add(new TutorialConditionIsAtScreen("YouHaveBeenAttackedV2", false));
       lesson.m_waitConditions.Add(new TutorialConditionFirstTimeAttacked());
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Attacked1"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.
       // The key is saved on the first message. Even if the player leaves before the rest of the
       // group plays, it is not queued on a later setup.
       message.AddAction(new TutorialActionTutorialStep("Contextual_BeenAttacked", 1));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Attacked2"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null)); // TopLeft.
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Attacked3"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SCREEN, "YouHaveBeenAttackedV2", "ReplayButton", null), null)); // TopLeft.
       lesson.m_successGoals.Add(new TutorialGoalScreen("RepairBase", true));
       lesson.m_successMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Attacked4"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SCREEN, "RepairBase", "RepairButton", null), null)); // TopLeft.
       TutorialEvent lesson2;
       lesson2 = new TutorialEvent("ViewBase");
       lesson2.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Attacked5"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, null, null)); // BottomRight.
       lesson2.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Attacked6"), 1.0f, 0.0f, TutorialMessage.eAlign.BR, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "Retaliate", null), null)); // BottomRight.

       m_contextualLessons.Add(new TutorialEvent[] { lesson, lesson2 });
   }

   //------------------------------------------------------------------
   void AddContextualLessonReachedUnitLimit()
   {
       if(PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_UnitLimit"))
           return;
       TutorialEvent lesson = new TutorialEvent("AttackEnemyBase");
       lesson.m_waitConditions.Add(new TutorialConditionIsAtScreen("AttackEnemyBase", false));
       lesson.m_waitConditions.Add(new TutorialConditionReachedUnitLimit());
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Battle_ReachedUnitLimit1"), 1.0f, 5.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.
       // The battle is paused on the first message and unpaused by completedMessage, both through
       // TutorialActionPause.
       message.AddAction(new TutorialActionPause(true));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Battle_ReachedUnitLimit2"), 1.0f, 5.0f, TutorialMessage.eAlign.TL, null, null)); // TopLeft.
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Battle_ReachedUnitLimit3"), 1.0f, 5.0f, TutorialMessage.eAlign.TL, null, null)); // TopLeft.
       TutorialMessage completedMessage = new TutorialMessage(string.Empty, 0f, 0f, TutorialMessage.eAlign.TL, null, null);
       completedMessage.AddAction(new TutorialActionTutorialStep("Contextual_UnitLimit", 1));
       completedMessage.AddAction(new TutorialActionPause(false));
       lesson.m_introMessages.Add(completedMessage);
       m_contextualLessons.Add(new TutorialEvent[] { lesson });
   }

   //------------------------------------------------------------------
   void AddContextualLessonAirstrike()
   {
       if(PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_Airstrike"))
           return;

       TutorialEvent lesson = new TutorialEvent("AttackEnemyBase");
       lesson.m_waitConditions.Add(new TutorialConditionIsAtScreen("AttackEnemyBase", false));
       lesson.m_waitConditions.Add(new TutorialConditionSelectedAirstrike());
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Battle_AirstrikeSelect1"), 1.0f, 5.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.
       message.AddAction(new TutorialActionPause(true));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Battle_AirstrikeSelect2"), 1.0f, 5.0f, TutorialMessage.eAlign.TL, null, null)); // TopLeft.
       TutorialMessage message2 = new TutorialMessage(Localization.Get("TEXT_Tutorial_Battle_AirstrikeSelect3"), 1.0f, 5.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.
       message2.AddAction(new TutorialActionPause(false));
       lesson.m_introMessages.Add(message2);

       m_contextualLessons.Add(new TutorialEvent[] { lesson });

       // A separate group from the selection lesson above. DoTutorial gates it on its own wait
       // conditions, so it can play in any pass once they hold, whether or not the first group has
       // run.
       TutorialEvent lesson2 = new TutorialEvent("AttackEnemyBase");
       lesson2.m_waitConditions.Add(new TutorialConditionIsAtScreen("AttackEnemyBase", false));
       lesson2.m_waitConditions.Add(new TutorialConditionAirstrikeComplete());
       TutorialMessage message3 = new TutorialMessage(Localization.Get("TEXT_Tutorial_Battle_AirstrikeComplete1"), 1.0f, 5.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.
       message3.AddAction(new TutorialActionPause(true));
       lesson2.m_introMessages.Add(message3);
       lesson2.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Battle_AirstrikeComplete2"), 1.0f, 5.0f, TutorialMessage.eAlign.TL, null, null)); // TopLeft.
       lesson2.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Battle_AirstrikeComplete3"), 1.0f, 5.0f, TutorialMessage.eAlign.TL, null, null)); // TopLeft.
       TutorialMessage message4 = new TutorialMessage(string.Empty, 0f, 0f, TutorialMessage.eAlign.TL, null, null);
       message4.AddAction(new TutorialActionTutorialStep("Contextual_Airstrike", 1));
       message4.AddAction(new TutorialActionPause(false));
       lesson2.m_introMessages.Add(message4);
       m_contextualLessons.Add(new TutorialEvent[] { lesson2 });
   }

   //------------------------------------------------------------------
   void AddContextualLessonGarrisonEmpty()
   {
       if(PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_GarrisonEmpty"))
           return;
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       lesson.m_waitConditions.Add(new TutorialConditionIsAtScreen("ViewBase", false));
       lesson.m_waitConditions.Add(new TutorialConditionEmptyGarrison());

       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Garrison_Empty1"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, new TutorialCamera(TutorialCamera.eType.EMPTY_GARRISON, null))); // TopLeft.
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Garrison_Empty2"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, new TutorialCamera(TutorialCamera.eType.BUILDING, "TANK_FACTORY"))); // TopLeft.
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Garrison_Empty3"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, new TutorialCamera(TutorialCamera.eType.BUILDING, "BASE")); // TopLeft.
       // The key is saved only on the third message, so leaving before it keeps this group queued
       // for the next setup.
       message.AddAction(new TutorialActionTutorialStep("Contextual_GarrisonEmpty", 1));
       lesson.m_introMessages.Add(message);
       m_contextualLessons.Add(new TutorialEvent[] { lesson });
   }

   //------------------------------------------------------------------
   void AddContextualLessonResearchLabs()
   {
       if(PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_ResearchLabs"))
           return;
       TutorialEvent lesson = new TutorialEvent("ViewBase");
       lesson.m_waitConditions.Add(new TutorialConditionIsAtScreen("ViewBase", false));
       lesson.m_waitConditions.Add(new TutorialConditionBuildingUnlocked(eBuildingType.RESEARCH_LAB, eResourceType.NUM));
       lesson.m_waitConditions.Add(new TutorialConditionHasBuilding(eBuildingType.RESEARCH_LAB, false));
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_Reseach_Lab_Available1"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", null, null, typeof(ViewBaseScreen), "OnClearContextMenu"));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_Reseach_Lab_Available2"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null)); // TopLeft.
       TutorialMessage message2 = new TutorialMessage(Localization.Get("TEXT_Tutorial_Reseach_Lab_Available3"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, new TutorialArrow(TutorialArrow.eType.SCREEN, "ViewBase", "Shop", null), null); // TopLeft.
       message2.AddAction(new TutorialActionTutorialStep("Contextual_ResearchLabs", 1));
       lesson.m_introMessages.Add(message2);
       m_contextualLessons.Add(new TutorialEvent[] { lesson });
   }

   //------------------------------------------------------------------
   void AddContextualLessonFirstLoss()
   {
       if(PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_FirstLoss"))
           return;
       TutorialEvent lesson = new TutorialEvent("AttackBaseResults");
       lesson.m_waitConditions.Add(new TutorialConditionIsAtScreen("AttackBaseResults", false));
       lesson.m_waitConditions.Add(new TutorialConditionObjectVisible("AttackBaseResults", "View_Defeat"));
       lesson.m_waitConditions.Add(new TutorialConditionBattlesLost(1));
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_FirstLoss1"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null); // BottomLeft.
       message.AddAction(new TutorialActionTutorialStep("Contextual_FirstLoss", 1));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_FirstLoss2"), 1.0f, 0.0f, TutorialMessage.eAlign.BL, null, null)); // BottomLeft.
       m_contextualLessons.Add(new TutorialEvent[] { lesson });
   }

   //------------------------------------------------------------------
   void AddContextualLessonHigherLevelBase()
   {
       if(PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_HigherLevelBase"))
           return;
       TutorialEvent lesson = new TutorialEvent("AttackEnemyBase");
       lesson.m_waitConditions.Add(new TutorialConditionIsAtScreen("AttackEnemyBase", false));
       lesson.m_waitConditions.Add(new TutorialConditionOpponentDifference(2));
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_HigherLevelBase"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.
       message.AddAction(new TutorialActionTutorialStep("Contextual_HigherLevelBase", 1));
       lesson.m_introMessages.Add(message);
       m_contextualLessons.Add(new TutorialEvent[] { lesson });
   }
   //------------------------------------------------------------------
   void AddContextualLessonArtilleryTower()
   {
       if(PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_ArtilleryTower"))
           return;

       TutorialEvent lesson = new TutorialEvent("ViewBase");
       lesson.m_waitConditions.Add(new TutorialConditionIsAtScreen("ViewBase", false));
       lesson.m_waitConditions.Add(new TutorialConditionHasBuilding(eBuildingType.ANTI_ARTILLERY_TOWER, true));
       TutorialMessage message = new TutorialMessage(Localization.Get("TEXT_Tutorial_ArtilleryTower1"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null); // TopLeft.
       message.AddAction(new TutorialActionTutorialStep("Contextual_ArtilleryTower", 1));
       lesson.m_introMessages.Add(message);
       lesson.m_introMessages.Add(new TutorialMessage(Localization.Get("TEXT_Tutorial_ArtilleryTower2"), 1.0f, 0.0f, TutorialMessage.eAlign.TL, null, null)); // TopLeft.
       m_contextualLessons.Add(new TutorialEvent[] { lesson });
   }
    
   //------------------------------------------------------------------
   void SetUnlockedShopOption(TutorialMessage message, string section, string option)
   {
       // Queues actions, not direct changes. The Shop target on ViewBase is made active. Then the
       // top-level button for the chosen section gets SetStateAvailable and the other three get
       // SetStateTutorial. Example: ShopDefences with Turret gives DefencesButton
       // SetStateAvailable and the rest SetStateTutorial; inside ShopDefences only Turret gets
       // SetTutorialModeOff while ComingSoon gets SetStateTutorial.
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "Shop", null, typeof(TutorialTarget), "MakeActive"));

       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "MilitaryButton", null, typeof(TutorialTarget), section == "ShopMilitary" ? "SetStateAvailable" : "SetStateTutorial"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "ResourcesButton", null, typeof(TutorialTarget), section == "ShopResources" ? "SetStateAvailable" : "SetStateTutorial"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "DefencesButton", null, typeof(TutorialTarget), section == "ShopDefences" ? "SetStateAvailable" : "SetStateTutorial"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "JewelsButton", null, typeof(TutorialTarget), section == "ShopGems" ? "SetStateAvailable" : "SetStateTutorial"));
       // The top-level back button is hidden whatever the section, so the player cannot leave the
       // shop from its first page.
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "BackButton", null, typeof(TutorialTarget), "Hide"));
       // A section string other than these three adds only the top-level actions. An option name
       // that matches no entry leaves every entry of the chosen section in tutorial mode.
       if(section == "ShopMilitary")
       {
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "ConstructionTank", null, typeof(BuyBuilderFromShopOnClick), option == "ConstructionTank" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "Garrison", null, typeof(BuyBuildingOnClick), option == "Garrison" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "PowerupLab", null, typeof(BuyBuildingOnClick), option == "PowerupLab" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "TankFactory", null, typeof(BuyBuildingOnClick), option == "TankFactory" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "ResearchLab", null, typeof(BuyBuildingOnClick), option == "ResearchLab" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "BackButton", null, typeof(TutorialTarget), "Hide"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "ExitButton", null, typeof(TutorialTarget), "Hide"));
       }
       else if(section == "ShopResources")
       {
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "Fill_Up_Metal", null, typeof(FillSilosButton), option == "Fill_Up_Metal" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "Fill_Up_Oil", null, typeof(FillSilosButton), option == "Fill_Up_Oil" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "MetalFactory", null, typeof(BuyBuildingOnClick), option == "MetalFactory" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "MetalStorage", null, typeof(BuyBuildingOnClick), option == "MetalStorage" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "OilFactory", null, typeof(BuyBuildingOnClick), option == "OilFactory" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "OilStorage", null, typeof(BuyBuildingOnClick), option == "OilStorage" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "BackButton", null, typeof(TutorialTarget), "Hide"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "ExitButton", null, typeof(TutorialTarget), "Hide"));
       }
       else if(section == "ShopDefences")
       {
           // ComingSoon is switched with the TutorialTarget state setters instead of a
           // tutorial-mode toggle, but it follows the same option match.
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "ComingSoon", null, typeof(TutorialTarget), option == "ComingSoon" ? "SetStateAvailable" : "SetStateTutorial"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "Howitzer", null, typeof(BuyBuildingOnClick), option == "Howitzer" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "Mine", null, typeof(BuyBuildingOnClick), option == "Mine" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "MiniGun", null, typeof(BuyBuildingOnClick), option == "MiniGun" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "RoadBlock", null, typeof(BuyBuildingOnClick), option == "RoadBlock" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "Turret", null, typeof(BuyBuildingOnClick), option == "Turret" ? "SetTutorialModeOff" : "SetTutorialModeOn"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "BackButton", null, typeof(TutorialTarget), "Hide"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "ExitButton", null, typeof(TutorialTarget), "Hide"));
       }
   }

   //------------------------------------------------------------------
   void SetUnlockedShopOptionsAll(TutorialMessage message)
   {
       // reset the shop options
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "Shop", null, typeof(TutorialTarget), "MakeInactive"));
       // Every top-level section becomes available, and every entry in the three sections gets
       // SetTutorialModeOff with its back and exit buttons shown. That is the full set
       // SetUnlockedShopOption may restrict. The ViewBase Shop target itself is set inactive
       // above; SetUnlockedShopOption or ShowUnwantedTutorialButtons make it active again.
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "MilitaryButton", null, typeof(TutorialTarget), "SetStateAvailable"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "ResourcesButton", null, typeof(TutorialTarget), "SetStateAvailable"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "DefencesButton", null, typeof(TutorialTarget), "SetStateAvailable"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "JewelsButton", null, typeof(TutorialTarget), "SetStateAvailable"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopTopLevel", "BackButton", null, typeof(TutorialTarget), "Show"));

       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "ConstructionTank", null, typeof(BuyBuilderFromShopOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "Garrison", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "PowerupLab", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "TankFactory", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "ResearchLab", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "BackButton", null, typeof(TutorialTarget), "Show"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopMilitary", "ExitButton", null, typeof(TutorialTarget), "Show"));

       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "Fill_Up_Metal", null, typeof(FillSilosButton), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "Fill_Up_Oil", null, typeof(FillSilosButton), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "MetalFactory", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "MetalStorage", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "OilFactory", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "OilStorage", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "BackButton", null, typeof(TutorialTarget), "Show"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopResources", "ExitButton", null, typeof(TutorialTarget), "Show"));

       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "ComingSoon", null, typeof(TutorialTarget), "SetStateAvailable"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "Howitzer", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "Mine", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "MiniGun", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "RoadBlock", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "Turret", null, typeof(BuyBuildingOnClick), "SetTutorialModeOff"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "BackButton", null, typeof(TutorialTarget), "Show"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopDefences", "ExitButton", null, typeof(TutorialTarget), "Show"));
   }

   //------------------------------------------------------------------
   void HideUnwantedTutorialButtons(TutorialMessage message)
   {
       // Each entry here has a matching entry in ShowUnwantedTutorialButtons, except 0_Map. Only
       // the leaderboard contextual group makes 0_Map active again.
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "ConstructionTank", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "2_QuickMatch", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "0_Map", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "3_RivalList", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "BottomLeft", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "AttackEnemyBase", "BottomLeftButton", null, typeof(TutorialTarget), "Hide"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "AttackEnemyBase", "Time", null, typeof(TutorialTarget), "Hide"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ConfirmBuilding", "CancelButton", null, typeof(TutorialTarget), "Hide"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "Shop", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "AttackBaseResults", "BottomLeft", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TargetBaseOverview", "BottomLeft", null, typeof(TutorialTarget), "MakeInactive"));
       // The factory build button flag lives on this controller, not on a screen. It is switched
       // by a TUTORIAL_CONTROLLER action naming DisableFactoryBuildButton.
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "DisableFactoryBuildButton"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopGems", "BackButton", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "RivalsList", "ReplayButton", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "SettingsScreen", "ResetPassword", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "CommonBase", "AddGemsButton", null, typeof(TutorialTarget), "MakeInactive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "CommonBase", "ConstructionQuick", null, typeof(TutorialTarget), "MakeInactive"));
   }

   //------------------------------------------------------------------
   void ShowUnwantedTutorialButtons(TutorialMessage message)
   {
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "ConstructionTank", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "2_QuickMatch", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "3_RivalList", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "BottomLeft", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "AttackEnemyBase", "BottomLeftButton", null, typeof(TutorialTarget), "Show"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "AttackEnemyBase", "Time", null, typeof(TutorialTarget), "Show"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ConfirmBuilding", "CancelButton", null, typeof(TutorialTarget), "Show"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ViewBase", "Shop", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "AttackBaseResults", "BottomLeft", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "TargetBaseOverview", "BottomLeft", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.TUTORIAL_CONTROLLER, null, null, null, typeof(TutorialController), "EnableFactoryBuildButton"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "ShopGems", "BackButton", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "RivalsList", "ReplayButton", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "SettingsScreen", "ResetPassword", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "CommonBase", "AddGemsButton", null, typeof(TutorialTarget), "MakeActive"));
       message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "CommonBase", "ConstructionQuick", null, typeof(TutorialTarget), "MakeActive"));

       // Showing the UI also switches the gems display back to the real balance.
       ShowGemsBalance(message, false);
   }

   //------------------------------------------------------------------
   void ShowGemsBalance(TutorialMessage message, bool infinite)
   {
       // true puts the InfiniteGems child in place of CurrentLabel, and false does the reverse.
       // Each call queues both entries, one MakeInactive and one MakeActive, so the message never
       // sets just one side.
       if(infinite)
       {
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "CommonBase", "Gems", "CurrentLabel", typeof(TutorialTarget), "MakeInactive"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "CommonBase", "Gems", "InfiniteGems", typeof(TutorialTarget), "MakeActive"));
       }
       else
       {
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "CommonBase", "Gems", "CurrentLabel", typeof(TutorialTarget), "MakeActive"));
           message.AddAction(new TutorialAction(TutorialAction.eType.SCREEN, "CommonBase", "Gems", "InfiniteGems", typeof(TutorialTarget), "MakeInactive"));
       }
   }

   //------------------------------------------------------------------
    public ViewBaseScreen.ContextMenuItems GetContextItems(ViewBaseScreen.ContextMenuItems optionsToShow)
    {
        // The mask always includes 36 and adds 2 while the factory build button is disabled, then
        // those bits are cleared from the options the caller asked for. With optionsToShow 63:
        // enabled gives a mask of 36 and a result of 27; disabled gives 38 and a result of 25. The
        // int is cast to ContextMenuItems before it is complemented.
        int options = 36 | (m_enableFactoryBuildButton ? 0 : 2);
        return (optionsToShow & ~((ViewBaseScreen.ContextMenuItems)(options)));
    }
    
   //------------------------------------------------------------------
    void EnableFactoryBuildButton()
    {
        // Reached only through TUTORIAL_CONTROLLER action strings. The new value takes effect at
        // the next GetContextItems call.
        m_enableFactoryBuildButton = true;
    }
    
   //------------------------------------------------------------------
    void DisableFactoryBuildButton()
    {
        m_enableFactoryBuildButton = false;
    }
    
   //------------------------------------------------------------------
   void SetFirstQuickMatchOpponent()
   {
       // Named by the first quick-match intro. The stored value is read through GetCurrentOpponent
       // until a results message clears it.
       m_currentOpponent = 1;
   }

   //------------------------------------------------------------------
   void SetSecondQuickMatchOpponent()
   {
       // Named by the rivals intro. It stores 0, which is distinct from the cleared value -1.
       m_currentOpponent = 0;
   }

   //------------------------------------------------------------------
   void ClearCurrentOpponent()
   {
       // Named by the reset event, by the results message after each scripted battle and by the
       // base-placement intro.
       m_currentOpponent = -1;
   }

   //------------------------------------------------------------------
   void DisablePathDragging()
   {
       m_pathDraggingEnabled = false;
   }

   //------------------------------------------------------------------
   void EnablePathDragging()
   {
       m_pathDraggingEnabled = true;
   }

   //------------------------------------------------------------------
   bool IsOldProfile()
   {
       // A missing CurrentLesson key counts as an old profile, which also keeps SetupTutorial from
       // indexing a key that is not there.
       if(!PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("CurrentLesson"))
       {
           return true;
       }

       if(!PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("TutorialVersion"))
       {
           return true;
       }

       // Compared for exact equality, so any stored version other than TUTORIAL_VERSION, higher or
       // lower, counts as old. Convert.ToInt32 throws if the stored value cannot be converted to
       // an int.
       int profileVersion = Convert.ToInt32(PlayerData.GetBaseData().GetTutorialSteps()["TutorialVersion"]);

       if(profileVersion != TUTORIAL_VERSION)
           return true;

       return false;
   }


   //------------------------------------------------------------------
   public bool IsFinished()
   {
       // True once the linear lessons are done, even while contextual groups are still running. It
       // goes back to false when DoTutorial starts again.
       return m_tutorialFinished;
   }

   //------------------------------------------------------------------
   public static TutorialController Instance()
   {
       // Returns null until some controller has run Awake, and otherwise the one that awoke last.
       return g_instance;
   }
} //end of class TutorialController
