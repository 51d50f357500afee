// Stand-in for the maker's WpfGameLib sound player (a device, not rebuilt): it keeps the sound
// names and logs each sound asked for instead of playing it; no sound files are needed.
using System.Collections.Generic;
using NLog;

namespace WpfGameLib
{
    public class SoundPair
    {
        public string Key { get; private set; }
        public string WavPath { get; private set; }

        public SoundPair(string aKey, string aWavPath)
        {
            Key = aKey;
            WavPath = aWavPath;
        }
    }

    public class SoundManagerList
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private readonly Dictionary<string, string> mSounds = new Dictionary<string, string>();

        /// <summary>
        /// False, with a line in aErrs for each, when a key is given twice.
        /// </summary>
        public bool AddSoundPlayerList(List<SoundPair> aPairs, out List<string> aErrs)
        {
            aErrs = new List<string>();
            foreach (var pair in aPairs)
            {
                if (mSounds.ContainsKey(pair.Key))
                    aErrs.Add("Sound '" + pair.Key + "' given twice");
                else
                    mSounds.Add(pair.Key, pair.WavPath);
            }
            return aErrs.Count == 0;
        }

        public void StartSound(string aKey)
        {
            logger.Info("StartSound: " + aKey + (mSounds.TryGetValue(aKey, out string path) ? " (" + path + ")" : " (unknown)"));
        }
    }
}
