/*
 * Decides what follows the home screen. On each transition in it hides its background, then
 * CheckForMessage tests player state in a fixed priority order and pushes the first screen that
 * applies. If nothing applies, it hides the background and pushes the base screen. When an overlay
 * returns control the same check runs again, so pending screens are shown one after another,
 * except after the tutorial overlay or the connection issues screen. Showing the background fades
 * it in, and hiding it fades it out and then deactivates it in a coroutine; m_backgroundShowing
 * records the last request so repeated calls do nothing.
 */
using JsonFx.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HomeScreen : MonoBehaviour
{
    GameObject m_background;

    bool m_backgroundShowing = true;
    /// <summary>
    /// Set once the attacked screen has been pushed, so losses are shown at most once per visit to
    /// this screen; it is cleared on every transition in.
    /// </summary>
    bool m_shownLosses = false;

    private void Awake()
    {
        m_background = GameObjectUtils.FindChildGameObject(transform, "Background");
    }

    void OnTransitionToScreenStarted()
    {
        //Keep hidden while analysing the game data, until we know what we're doing
        m_background.SetActive(false);
        // Keeps the flag in step with the direct SetActive above, so the next ShowBackground fades
        // in instead of being skipped.
        m_backgroundShowing = false;

        m_shownLosses = false;
        PickNextScreen();
    }

    void PickNextScreen()
    {
        bool messageShowing = CheckForMessage();

        if (!messageShowing)
        {
            //Make buildings neutral
            BuildingsController.Instance().ForceBuildingsToNeutral(false, true);

            HideBackground();
            if (TanksCharacterController.Instance().IsActive())
            {
                TanksCharacterController.Instance().TransitionOut();
            }
            FEScreenManager.Instance().PushScreen("CommonBase");
        }
        else
        {
            //Other screens will want us to unhide the buildings
            BuildingsController.Instance().ForceBuildingsToNeutral(true, true);
        }
    }

    private void OnResumeFromOverlay(string screenName)
    {
        //Work out what to do next
        if (screenName == "TutorialOverlay")
        {
            Debug.LogWarning("Not picking new screen because of TutorialOverlay");
            return;
        }
        
        if (screenName == "ConnectionIssues")
        {
            Debug.LogWarning("Not picking new screen because of ConnectionIssues");
            return;
        }

        // Each returning overlay reruns the priority check, so the screens CheckForMessage pushes
        // are chained until none are left.
        PickNextScreen();
    }

    //Look for something more urgent than the home screen
    //Return True if there is something
    bool CheckForMessage()
    {
        // Event messages
        RegionEventData ed = PlayerData.GetRegionEventData();
        // Checks run in priority order and the first match returns: new event, event results,
        // level up, gem sale, attack losses, repair, server message, low graphics warning.
        if (ed.IsInNewEvent())
        {
            FEScreenManager.Instance().PushScreen("EventGlobalWarStart");
            HideBackground();
            return true;
        }

        if (ed.HasRewardsToCollect())
        {
            GetRegionEventDataLogic eventLeaderboard = PlayerLeaderboardCache.Instance().GetCachedEventLeaderboard();
            if (eventLeaderboard != null)
            {
                //Cache is invalid if it was recieved before the start of the event
                float elapsedTime = -ed.GetTimeRemaining();
                // Worked case: a remaining time of -600 gives an elapsed time of 600, so a
                // leaderboard cached 300 seconds ago passes and the results screen is pushed,
                // while one cached 900 seconds ago does not. With no cached leaderboard, the
                // results are skipped.
                float cacheAge = eventLeaderboard.GetTimeSinceRecieved();
                if (cacheAge < elapsedTime)
                {
                    FEScreenManager.Instance().PushScreen("EventGlobalWarResults");
                    HideBackground();
                    return true;
                }
            }
        }
        
        //Level Up
        PlayerPointsData pointsData = PlayerData.GetPointsData();
        if (pointsData.HasLevelUpToClaim())
        {
            FEScreenManager.Instance().PushScreen("LevelUp");
            ShowBackground();
            return true;
        }

        //Gem Sale
        if (PlayerData.Instance().HasNewGemSaleStated())
        {
            FEScreenManager.Instance().PushScreen("SaleIntro");
            ShowBackground();
            return true;
        }

        //Losses
        bool showRepairScreen = false;
        // Damage is only noted here and acted on after the losses check, so the attacked screen
        // takes precedence over the repair screen.
        BaseData baseData = PlayerData.GetBaseData();
        if (baseData.IsDamaged())
        {
            showRepairScreen = true;
        }

        BattleData battleData = PlayerData.GetBattleData();
        if (!m_shownLosses && battleData.HasUnviewedLostData())
        {
            m_shownLosses = true;
            FEScreenManager.Instance().PushScreen("YouHaveBeenAttackedV2");
            ShowBackground();
            return true;
        }

        if (showRepairScreen)
        {
            FEScreenManager.Instance().PushScreen("RepairBase");
            HideBackground();
            return true;
        }
        
        //Messages from the server
        PlayerMessageData msgData = PlayerData.GetMessageData();
        if (msgData.IsMessagePending())
        {
            FEScreenManager.Instance().PushScreen("ClientMessageDialog");
            return true;
        }

        //Gfx
        if (DeviceTweaks.CheckAutoSelectFlag())
        {
            if (DeviceTweaks.GetGfxLevel() == DeviceTweaks.eGfxLevel.LOW)
            {
                // Showing the dialog counts as handled, so the home screen stays put instead of
                // moving on to the base.
                MessageDialog.Show(Localization.Get("TEXT_LowGraphicsWarning"), 0f, true, null);
                return true;
            }
        }

        return false;
    }

    void ShowBackground()
    {
        if (!m_backgroundShowing)
        {
            //Stop hiding the background
            StopAllCoroutines();
            m_background.SetActive(true);
            animation.Play("PanelFadeIN");
            m_backgroundShowing = true;
        }
    }

    void HideBackground()
    {
        if (m_backgroundShowing)
        {
            animation.Play("PanelFadeOUT");
            m_backgroundShowing = false;
            StartCoroutine(DisableBackground());
        }
    }

    //Helper for HideBackground.  
    IEnumerator DisableBackground()
    {
        //Wait for the fade to finish
        while (animation.isPlaying)
        {
            // Waits one frame per check until the fade-out animation stops playing.
            yield return 0;
        }
        m_background.SetActive(false);
    }
}
