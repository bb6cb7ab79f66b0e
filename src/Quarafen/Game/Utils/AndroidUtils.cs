/*
 * Bridges the game to the Android Java layer. Most methods fetch the current activity from
 * UnityPlayer and invoke a Java method of the same name on it, for ads, rating, game events and
 * exiting. checkSignature reads the running package name and quits the app if it does not equal
 * PACKAGE_NAME. Md5Sum formats an MD5 hash as colon-separated hex pairs, the same layout as
 * MD5_KEYSTORE.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using Quarafen.Game.Manager;

namespace Quarafen.Game.Utils {
    public class AndroidUtils {
        public static string PACKAGE_NAME = "com.quarafen.firewater2";
        public static string MD5_KEYSTORE = "E4:57:D7:20:2E:74:2F:E2:98:E2:59:E5:29:96:10:DF";

        public static void MoreGame() {
            // UnityPlayer.currentActivity is the activity hosting the game, and the named method
            // must exist on that activity's Java class.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
            
            jo.Call("MoreGame");
        }

        public static void NoConnection() {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
            
            jo.Call("NoConnection");
        }

        public static void ShowVideo() {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
            
            jo.Call("ShowVideo");
        }

        public static void Guide(string id) {
            Debug.Log ("Guide" + id);
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
            
            // The id string is passed to the Java Guide method as its only argument.
            jo.Call("Guide", id);
        }

		public static void ExitGame() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("ExitGame");
		}

		public static void RateGame() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("RateGame");
		}

		public static void FaceNativeAdsShow() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("FaceNativeAdsShow");
		}

		public static void FaceNativeAdsHide() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("FaceNativeAdsHide");
		}

		public static void PauseGame() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("PauseGame");
		}
		
		public static void GameOver() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("GameOver");
		}

		public static void CompleteGame() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("CompleteGame");
		}

		public static void BannerShow() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("BannerShow");
		}

		public static void BannerHide() {
			Debug.Log ("AndroidUtils:BannerHide");
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("BannerHide");
		}

		public static void GooglePlus() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			
			jo.Call("GooglePlus");
		}

		/// <summary>
		/// Hashes the bytes with MD5 and builds an uppercase hex string with a colon between bytes.
		/// Sixteen hash bytes give 16 pairs and 15 colons, 47 characters in all.
		/// </summary>
		private static string Md5Sum(byte[] certificateBytes) {
			string ret = string.Empty;
			var md5 = new MD5CryptoServiceProvider();
			byte[] md5ByteArray = md5.ComputeHash(certificateBytes);
			for (var i = 0; i < md5ByteArray.Length; ++i) {
				if (i != 0) {
					ret += ":";
				}
				
				// Get character representation
				int outputChar = (md5ByteArray[i] & 0xFF);      // Convert byte to integer
				string outputString = outputChar.ToString("X"); // Convert to hexidecimal string
				// "X" drops leading zeros, so a byte of 0x0A becomes "A" and is padded here to
				// "0A", keeping every byte two characters wide.
				if (outputString.Length == 1) {
					ret += "0";                   // Format
				}
				ret += outputString;
			}
			return ret;
		}

		public static void checkSignature() {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			AndroidJavaObject pm = jo.Call<AndroidJavaObject> ("getPackageManager");

			// The package name comes from the running activity, so it reflects the installed app
			// rather than a value stored in the build.
			string name = jo.Call<string> ("getPackageName");
			Debug.Log ("getPackageName ===============: " + name);
			// Any mismatch makes Application.Quit end the app right away.
			if(!name.Equals(PACKAGE_NAME)) {
				Application.Quit();
			}
		}
    }
}
