/*
 * Holds game-wide constants, such as string keys, grid size, level and death limits and timing
 * values, plus two mutable static fields that any code can read and change at run time.
 */
using UnityEngine;

namespace Quarafen.Game.Manager
{
	public class GameConfig
	{
		//1 pixel = 1/30 meter
		public const int PIXEL_TO_METER = 30;

		public const string BREAKED_LEVEL_KEY = "BREAKED_LEVEL_KEY";
		public const string ARRAY_STAR_LEVEL_KEY = "ARRAY_STAR_LEVEL_KEY";
		public const string NUMBER_DEATH_KEY = "NUMBER_DEATH_KEY";
		public const string NUMBER_DEATH_FACEBOOK_KEY = "NUMBER_DEATH_FACEBOOK_KEY";
		public const string NUMBER_DEATH_ADS_KEY = "NUMBER_DEATH_ADS_KEY";
		public const string ON_MUSIC_KEY = "ON_MUSIC_KEY";
		public const string ON_SOUND_KEY = "ON_SOUND_KEY";
		public const string IS_SHOW_INTRO_KEY = "IS_SHOW_INTRO_KEY";

		public const int ROW = 5;
		public const int COLUMN = 5;
		public const int MAX_LEVEL = 35;
		public const int MAX_DEATHS = 5;
		public const int MAX_DEATHS_SHOW_INVITE = 12;
		public const float TIME_ADS = 3.0f;
		public const float TIME_INVITE = 5.0f;
		public const int TOTAL_LEVEL = 35;
		public const int TOTAL_SAVE_ME = 1;

		/// <summary>
		/// Shared mutable state with no reset here; it keeps its value across scenes until some
		/// code assigns it.
		/// </summary>
		public static int currentLevelId = 0;
		
		public static bool pausePhysic = false;
	}
}
