using System;
using UnityEngine;

/// <summary>
/// Compares the app's version with the one the tournament server requires.
/// </summary>
public class VersionChecker : Singleton<VersionChecker>
{
    [SerializeField]
    private string downloadPageUrl;

    public string CurrentVersionName
    {
        get { return Application.version; }
    }

    private void Awake()
    {
        Immortalize();
    }

    /// <summary>
    /// Valid when the server requires no version or one at or below the app's.
    /// </summary>
    public void IsValidVersion(Action<bool> onComplete)
    {
        ATSampleFlowHelper.RequestDefinition<BheemVersion>(required =>
        {
            onComplete(required == null || !required.bheemRequiredVersion.HasValue() || Compare(CurrentVersionName, required.bheemRequiredVersion) >= 0);
        });
    }

    public void OpenDownloadPage()
    {
        Application.OpenURL(downloadPageUrl);
    }

    /// <summary>
    /// Part by part as numbers, so "1.10" comes after "1.9"; a missing part counts as 0.
    /// </summary>
    internal static int Compare(string version, string other)
    {
        string[] a = version.Split('.'), b = other.Split('.');
        for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
        {
            int x = i < a.Length ? int.Parse(a[i]) : 0, y = i < b.Length ? int.Parse(b[i]) : 0;
            if (x != y)
            {
                return x.CompareTo(y);
            }
        }
        return 0;
    }
}
