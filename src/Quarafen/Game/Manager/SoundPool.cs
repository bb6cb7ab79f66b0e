/*
 * Keeps one persistent holder of audio clips that other code reaches through SoundPool.Instance,
 * for example the diamond clip played when a blue diamond is collected.
 */
using System;
using UnityEngine;

namespace Quarafen.Game.Manager
{
    public class SoundPool: MonoBehaviour
    {
        private static SoundPool _instance;

        public AudioClip musicMenu;
        public AudioClip musicInGameDark;
        public AudioClip musicInGameAdventure;

        public AudioClip die;
        public AudioClip jump;
        public AudioClip diamond;
        public AudioClip finish1;
        public AudioClip finish2;
        public AudioClip pusher;
        public AudioClip lever;
        public AudioClip lightPusher;
        public AudioClip door;
        public AudioClip platform;
        public AudioClip gameOver;
        public AudioClip wind;
        public AudioClip switchPlayer;

        /// <summary>
        /// The first instance registers itself and a later duplicate destroys its game object, so
        /// clips set on a duplicate are never used.
        /// </summary>
        private void Awake()
        {
            if (_instance == null) {
                _instance = this;
            } else if (_instance != this) {
                UnityEngine.Object.Destroy (base.gameObject);
            }
            UnityEngine.Object.DontDestroyOnLoad (base.gameObject);
        }

        public static SoundPool Instance { get { return _instance; } }
    }
}
