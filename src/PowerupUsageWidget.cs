/*
 * Pops up an icon for each powerup the player uses. While enabled it listens to the powerup data's
 * event, and each event restarts a coroutine that shows the icon child, plays its animation and
 * hides it after m_activeTime seconds.
 */
using System.Collections;
using UnityEngine;

public class PowerupUsageWidget : MonoBehaviour
{
    private UISprite m_icon;
    private Animation m_animation;
    private GameObject m_child;
    public float m_activeTime = 3f;

    private void Awake()
    {
        m_icon = base.gameObject.GetComponentInChildren<UISprite>();
        m_animation = base.gameObject.GetComponentInChildren<Animation>();
        m_child = base.transform.GetChild(0).gameObject;
    }

    private void OnEnable()
    {
        PlayerData.GetPowerupData().m_powerupUsedEvents += new PowerupData.PowerupDelegate(OnPowerupUsed);
        m_child.SetActive(false);
    }

    private void OnDisable()
    {
        if (PlayerData.GetPowerupData() != null)
        {
            PlayerData.GetPowerupData().m_powerupUsedEvents -= new PowerupData.PowerupDelegate(OnPowerupUsed);
        }
        m_child.SetActive(false);
    }

    private void OnPowerupUsed(PowerupData.Powerup powerup)
    {
        // Stopping the running display first gives a second powerup, used 1 s after the first, a
        // full new 3 s with the default time.
        StopAllCoroutines();
        StartCoroutine(ShowPowerup(powerup));
    }

    private IEnumerator ShowPowerup(PowerupData.Powerup powerup)
    {
        TankSpriteUtils.SetSpriteForPowerup(m_icon, powerup.m_powerupType);
        m_child.SetActive(true);
        m_animation.Play();

        yield return new WaitForSeconds(m_activeTime);

        m_child.SetActive(false);
    }
}
