/*
 * Holds back each activation of this object by delayTime seconds. OnEnable schedules Active and
 * switches the object off, Active turns it back on, and the state stops that re-enable from being
 * delayed again.
 */
using UnityEngine;

public class Delay : MonoBehaviour
{
    /// <summary>
    /// DelayState型.
    /// </summary>
    private enum DelayState { Wait = 0, Run };
    /// <summary>
    /// ディレイした時間.
    /// </summary>
    public float delayTime;
    /// <summary>
    /// 状態.
    /// </summary>
    private DelayState eState;

    void OnEnable()
    {
        if (eState == DelayState.Wait)
        {
            Invoke("Active", delayTime);
            gameObject.SetActive(false);
            // Set after SetActive(false), so the OnDisable raised by that call still sees Wait.
            eState = DelayState.Run;
        }
    }
    private void Active()
    {

        gameObject.SetActive(true);
        if (!(gameObject.activeInHierarchy))
        {
            // If a parent is inactive, the next enable is delayed again.
            eState = DelayState.Wait;
        }
    }
    void OnDisable()
    {
        if (eState == DelayState.Run)
        {
            eState = DelayState.Wait;
        }

    }
}
