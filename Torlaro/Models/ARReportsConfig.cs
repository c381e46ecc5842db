/*
 * Stores labelled integer ranges for an AR report, each with a display width and alignment.
 * SetDefaultSettings appends five preset entries, and Copy builds a new list of copied entries.
 */
using System.Collections.Generic;
using MesaUtilities;

namespace Models {
	public class ARReportsConfig {
		public List<ConfigValue> ListOfTags { get; set; }

		public ARReportsConfig() {
			ListOfTags = new List<ConfigValue>();
		}

		/// <summary>
		/// Each ConfigValue is duplicated through its own Copy, so edits to entries in the copy
		/// leave this instance's entries untouched.
		/// </summary>
		public ARReportsConfig Copy() {
			var config = new ARReportsConfig();
			if (config.ListOfTags.Count == 0) {
				foreach (var value in ListOfTags) {
					config.ListOfTags.Add(value.Copy());
				}
			}
			return config;
		}

		internal void SetDefaultSettings() {
			// Appends without clearing. The first three ranges, 0–29, 30–59 and 60–89, meet
			// without gaps, and the last two entries pass null as max.
			ListOfTags.Add(new ConfigValue("Current", 0, 29, "12%"));
			ListOfTags.Add(new ConfigValue("30-59", 30, 59, "12%"));
			ListOfTags.Add(new ConfigValue("60-89", 60, 89, "12%"));
			ListOfTags.Add(new ConfigValue("90+", 90, null, "12%"));
			ListOfTags.Add(new ConfigValue("Total", -1, null, "15%"));
		}

		public class ConfigValue {
			public int MinValue { get; set; }
			public int? MaxValue { get; set; }
			public string Label { get; set; }
			public string Width { get; set; }
			public string LabelAlign { get; set; }
			public string ValueAlign { get; set; }

			public ConfigValue() {
				LabelAlign = "center";
				ValueAlign = "right";
			}

			public ConfigValue(string Label, int min, int? max) : this() {
				this.Label = Label;
				MinValue = min;
				MaxValue = max;
			}

			public ConfigValue(string Label, int min, int? max, string width) : this(Label, min, max) {
				Width = width;
			}

			/// <summary>
			/// MemberwiseClone makes a shallow copy. Every property is an int, a nullable int or an
			/// immutable string, so the clone shares no mutable state.
			/// </summary>
			public ConfigValue Copy() {
				return (ConfigValue)this.MemberwiseClone();
			}
		}
	}
}
