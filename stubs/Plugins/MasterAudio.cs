// Stand-in for the DarkTonic Master Audio plug-in: sounds are recorded and logged, never played;
// the volumes are kept in PlayerPrefs. See README.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        /// <summary>Every sound asked for, in order.</summary>
        public static readonly List<string> Played = new List<string>();

        public static void PlaySoundAndForget(string sType)
        {
            Played.Add(sType);
            Debug.Log("Audio: play " + sType);
        }

        public static void StopAllOfSound(string sType)
        {
            Debug.Log("Audio: stop " + sType);
        }
    }

    public static class PersistentAudioSettings
    {
        public static float? MusicVolume
        {
            get { return Get("MA_musicVolume"); }
            set { PlayerPrefs.SetFloat("MA_musicVolume", value ?? 1f); }
        }

        public static float? MixerVolume
        {
            get { return Get("MA_mixerVolume"); }
            set { PlayerPrefs.SetFloat("MA_mixerVolume", value ?? 1f); }
        }

        static float? Get(string key)
        {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetFloat(key) : (float?)null;
        }
    }

    public static class DTMonoHelper
    {
        /// <summary>Depth-first search of the children for one with the given name.</summary>
        public static Transform GetChildTransform(Transform transParent, string childName)
        {
            foreach (Transform child in transParent)
            {
                if (child.name == childName) return child;
                var found = GetChildTransform(child, childName);
                if (found != null) return found;
            }
            return null;
        }
    }
}
