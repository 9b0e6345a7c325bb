/*
 * Drives a camera from an animated rig. While running, the animator stays off until more than
 * DelayTime seconds pass. Each frame after that, the camera copies CamPos and looks at
 * CamLookAtPos until DurationTime more seconds pass, and then the state drops to Wait. With
 * isConstFollowing set, the animator starts at once and following never stops.
 */
using UnityEngine;

public class CameraFollowAnimation : MonoBehaviour
{
    // Reference of the camera
    public Camera cam;

    // animator
    public Animator Anim = null;

    /// <summary>
    /// 常に追従し続けるかどうか
    /// </summary>
    public bool isConstFollowing = false;

    public float DelayTime;

    public float DurationTime;

    private float currentTime;

    public enum State : int
    {
        Wait = 0,
        Run = 1,
    };

    /// <summary>
    /// State.
    /// </summary>
    private State eState = State.Run;

    public Transform CamPos = null;

    public Transform CamLookAtPos = null;

    void Awake()
    {
        if (Anim == null)
        {
            Anim = gameObject.GetComponent<Animator>();
        }
    }

    // Use this for initialization
    void Start()
    {
        Anim.enabled = false;
        eState = State.Run;
    }


    // Update is called once per frame
    void Update()
    {
        if (cam == null)
        {
            cam = Camera.main;
        }

        if (Anim == null)
        {
            return;
        }

        if (eState == State.Run)
        {
            if (isConstFollowing == false)
            {
                // The timer only runs in timed mode, so with isConstFollowing it stays put.
                currentTime = currentTime + Time.deltaTime;
            }

            if (Anim.enabled == false)
            {
                if (isConstFollowing == true)
                {
                    Anim.enabled = true;
                }
                else
                {
                    if (currentTime > DelayTime)
                    {

                        // Resetting here makes the DurationTime check below count from the
                        // animator's start.
                        currentTime = 0;
                        Anim.enabled = true;
                    }

                }
            }
            else
            {
                cam.transform.position = CamPos.position;
                cam.transform.rotation = CamPos.rotation;
                // LookAt overwrites the rotation copied just above.
                cam.transform.LookAt(CamLookAtPos);

                if (isConstFollowing == false)
                {

                    // With DelayTime 1 and DurationTime 3, control ends about 4 seconds after the
                    // first Run frame. The animator itself stays enabled.
                    if (currentTime > DurationTime)
                    {
                        CloseAnim();
                    }
                }
            }

        }

    }

    public void CloseAnim()
    {
        eState = State.Wait;
    }
}
