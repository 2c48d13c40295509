/*
 * Shows one button per builder tank and what each one is working on. Awake pairs each child of
 * "Builders" named "0", "1", ... with a BuilderSlot. On opening, slots are filled with current
 * constructions, upgrading buildings and a base upgrade, and BuilderTanksChanged turns them into
 * button states. While open it listens for completions to free the matching button. When Show is
 * given a callback, the screen explains that builders are busy, and supplying a free builder
 * closes it and runs that callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstructionTanksScreen : MonoBehaviour
{
    public delegate void FreeTankCallback();

    private UILabel m_tanksBusyWarningLabel;
    private UILabel m_flavourTextLabel;
    private FreeTankCallback m_callback;

    private List<BuyBuilderOnClick> m_builderButtons = new List<BuyBuilderOnClick>();
    private List<BuilderSlot> m_builderSlots = new List<BuilderSlot>();

    private void Awake()
    {
        GameObject builders = GameObjectUtils.FindChildGameObject(base.transform, "Builders");
        // Children are looked up by consecutive index names until one is missing, so button i and
        // slot i share an index and a gap in the numbering ends the scan.
        for (int i = 0; true; ++i)
        {
            GameObject button = GameObjectUtils.FindChildGameObject(builders.transform, i.ToString());
            if (button == null)
                break;

            m_builderButtons.Add(button.GetComponent<BuyBuilderOnClick>());
            m_builderSlots.Add(new BuilderSlot());
        }

        m_tanksBusyWarningLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "ErrorMessage_Label");
        m_flavourTextLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "FlavourText_Label");
    }

    /// <summary>
    /// What one builder is busy with; a slot with none of these set is idle.
    /// </summary>
    private class BuilderSlot
    {
        public ConstructionInstance construction;
        public BuildingInstance building;
        public bool baseUpgrade;
    }

    /// <summary>
    /// A non-null callback marks the screen as opened because no builder was free for some request.
    /// </summary>
    public static void Show(FreeTankCallback callbackIfTankFreed = null)
    {
        ConstructionTanksScreen constructionTankScreen = FEScreenManager.Instance().FindScreenComponent<ConstructionTanksScreen>("ConstructionTanks");
        // Init runs before PushScreen so the callback is stored before the transition handlers
        // read it.
        constructionTankScreen.Init(callbackIfTankFreed);
        FEScreenManager.Instance().PushScreen("ConstructionTanks");
    }

    public void Init(FreeTankCallback callback)
    {
        m_callback = callback;
    }

    private void OnTransitionToScreenStarted()
    {
        // Init builders
        foreach (BuilderSlot builderSlot in m_builderSlots)
        {
            builderSlot.construction = null;
            builderSlot.building = null;
            builderSlot.baseUpgrade = false;
        }

        int slotIndex = 0;
        foreach (ConstructionInstance construction in PlayerData.GetBuildingInventory().m_constructions)
        {
            m_builderSlots[slotIndex].construction = construction;
            slotIndex++;
        }

        foreach (BuildingInstance building in PlayerData.GetBuildingInventory().m_buildings)
        {
            if (building.IsUpgrading())
            {
                m_builderSlots[slotIndex].building = building;
                slotIndex++;
            }
        }

        if (PlayerData.GetBaseData().IsUpgrading())
        {
            m_builderSlots[slotIndex].baseUpgrade = true;
            slotIndex++;
        }

        BuilderTanksChanged();

        BuildingInventory buildingInventory = PlayerData.GetBuildingInventory();
        buildingInventory.finishConstructionCallback += FinishConstruction;
        buildingInventory.finishUpgradeCallback += FinishUpgrade;

        PlayerData.GetBaseData().upgradeFinishedEvent += FinishBaseUpgrade;

        // Set up error message
        if(m_callback != null)
        {
            m_tanksBusyWarningLabel.enabled = true;
            m_flavourTextLabel.enabled = false;
            
            int builders = PlayerData.GetBaseData().GetBuildersOwned();

            if(builders < PlayerData.GetBaseData().GetBuildersUnlocked())
            {
                m_tanksBusyWarningLabel.text = Localization.Get("TEXT_Builders_Busy_Purchase");
            }
            else
            {
                m_tanksBusyWarningLabel.text = Localization.Get("TEXT_Builders_Busy_Finish");
            }       
        }
        else
        {
            m_tanksBusyWarningLabel.enabled = false;
            m_flavourTextLabel.enabled = true;
        }
    }

    private void OnTransitionAwayFromScreenStarted()
    {
        BuildingInventory buildingInventory = PlayerData.GetBuildingInventory();
        buildingInventory.finishConstructionCallback -= FinishConstruction;
        buildingInventory.finishUpgradeCallback -= FinishUpgrade;

        PlayerData.GetBaseData().upgradeFinishedEvent -= FinishBaseUpgrade;
    }

    private void OnTransitionAwayFromScreenFinished()
    {
    }

    private void FinishConstruction(ConstructionInstance constructionInstance, BuildingInstance buildingInstance)
    {
        for (int i = 0; i < m_builderSlots.Count; i++)
        {
            if(m_builderSlots[i].construction == constructionInstance)
            {
                m_builderSlots[i].construction = null;
                // Only the matching button is switched to free; the others keep their state.
                m_builderButtons[i].SetFree(m_callback != null);
            }
        }
    }

    private void FinishUpgrade(BuildingInstance buildingInstance)
    {
        for (int i = 0; i < m_builderSlots.Count; i++)
        {
            if (m_builderSlots[i].building == buildingInstance)
            {
                m_builderSlots[i].building = null;
                m_builderButtons[i].SetFree(m_callback != null);
            }
        }
    }

    private void FinishBaseUpgrade(BaseData baseData)
    {
        for(int i=0; i< m_builderSlots.Count; i++)
        {
            if(m_builderSlots[i].baseUpgrade)
            {
                m_builderSlots[i].baseUpgrade = false;
                m_builderButtons[i].SetFree(m_callback != null);
            }
        }
    }

    public void BeforeFreeBuilderSupplied()
    {
        // In callback mode the screen closes before a builder is supplied, and
        // AfterFreeBuilderSupplied then runs the callback.
        if(m_callback != null)
        {
            FEScreenManager.Instance().PopScreen(string.Empty);
        }
    }

    public void AfterFreeBuilderSupplied(bool newTankBought)
    {
        // In callback mode the caller is resumed; otherwise buttons are refreshed only when a new
        // tank was bought.
        if(m_callback != null)
        {
            m_callback();
        }else if(newTankBought)
        {
            BuilderTanksChanged();
        }
    }

    public void BuilderTanksChanged()
    {
        GemParams gemParams = SegmentParams.Instance().m_gems;
        int ownedBuilders = PlayerData.GetBaseData().GetBuildersOwned();
        for (int i = 0; i < m_builderSlots.Count; ++i)
        {
            BuilderSlot builderSlot = m_builderSlots[i];
            BuyBuilderOnClick builderButton = m_builderButtons[i];

            // Each button takes the first case that matches: a job, then free if its index is
            // below the owned count, then for sale if it is the next index after the owned ones
            // and still unlocked, else unavailable. Example: 2 owned, 4 unlocked, no jobs gives
            // buttons 0 and 1 free, button 2 for sale at m_builderTankGemsCost[2] and button 3
            // unavailable.
            if (builderSlot.construction != null)
            {                
                builderButton.SetContents(builderSlot.construction);                
            }
            else if (builderSlot.building != null)
            {                
                builderButton.SetContents(builderSlot.building);                
            }
            else if (builderSlot.baseUpgrade)
            {                
                builderButton.SetContentsBase();
            }
            else if (i < ownedBuilders)
            {
                builderButton.SetFree(m_callback != null);
            }
            else if (i < (ownedBuilders + 1) && i < PlayerData.GetBaseData().GetBuildersUnlocked())
            {
                builderButton.SetAvailableForPurchase(gemParams.m_builderTankGemsCost[i]);
            }
            else
            {
                builderButton.SetUnavailable();
            }
        }
    }

    private void Update()
    {
    }
}
