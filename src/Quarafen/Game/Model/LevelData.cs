/*
 * Holds one level's plain settings: its id, type, grid size, several integer arrays and three
 * flags.
 */
namespace Quarafen.Game.Model {
	public class LevelData {
		public LevelData() {
		}

		public string id { get; set; }
		public string type { get; set; }
		public int row { get; set; }
		public int col { get; set; }
		public int[] ground { get; set; }
		public int[] fire_position { get; set; }
		public int[] water_position { get; set; }
		public int[] fire_finish { get; set; }
		public int[] water_finish { get; set; } 
		public bool is_dark { get; set; }
		public bool is_ads { get; set; }
		public bool is_banner { get; set; }
		public int[] river_checkpoint { get; set; }
	}
}
