using UnityEngine;

/// <summary>
/// Slow motion that eases back to normal time over slowMotionLength real seconds. A slow motion
/// asked to hold off others sets isIgnoreInvokeSlow, and further ones are ignored until time is
/// normal again. Stopped time (0) is left alone.
/// </summary>
public class TimeManager : Manager<TimeManager>
{
    [SerializeField]
    private float slowMotionLength = 1f;

    internal bool isIgnoreInvokeSlow;

    internal void DoSlowMotion(float timeScale, bool isIgnoreOthers = false)
    {
        if (isIgnoreInvokeSlow)
        {
            return;
        }
        Time.timeScale = timeScale;
        isIgnoreInvokeSlow = isIgnoreOthers;
    }

    void Update()
    {
        if (Time.timeScale <= 0 || Time.timeScale >= 1)
        {
            return;
        }
        Time.timeScale = Mathf.Min(1, Time.timeScale + Time.unscaledDeltaTime / slowMotionLength);
        if (Time.timeScale >= 1)
        {
            isIgnoreInvokeSlow = false;
        }
    }
}
