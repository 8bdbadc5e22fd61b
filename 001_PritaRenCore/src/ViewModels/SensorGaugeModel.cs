using System;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core.Models;
using Newtonsoft.Json;
using PropertyChanged;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// The weaver adds change notifications to the auto-properties below.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class SensorGaugeModel : PropertyChangedRepeater, ICloneable
    {
        // Unfortunate that gauge names were not hardcoded or translations already be available.
        // We want those translations available before we live with the language disparity to ensure the gauge config persists
        // across app upgrade forever.
        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public GaugeType Gauge { get; set; }
        [JsonProperty]
        public GaugeOverlayStyle OverlayStyle { get; set; }
        [JsonProperty]
        public GaugeInputType InputType { get; set; }
        [JsonProperty]
        public float Minimum { get; set; }
        [JsonProperty]
        public float Maximum { get; set; }
        [JsonProperty]
        public int[] Colors { get; set; }

        public SensorGaugeModel()
        {
            Gauge = GaugeType.Sweep_Gauge;
            InputType = GaugeInputType.None;

            Minimum = 0;

            Maximum = 0;

            OverlayStyle = GaugeOverlayStyle.SolidFill;

            // A single colour entry; the copy constructor clones however many entries there are.
            Colors = new int[] { 0xFF6E23 }; // default to website orange
        }
             
        /// <summary>
        ///  Copy Construction
        /// </summary>
        /// <param name="other"></param>
        public SensorGaugeModel(SensorGaugeModel other)
        {
            Name = other.Name;
            Gauge = other.Gauge;
            InputType = other.InputType;
            Minimum = other.Minimum;
            Maximum = other.Maximum;
            OverlayStyle = other.OverlayStyle;

            // Colors is copied element by element so the clone can be edited without changing the
            // source. A null Colors in the source throws here.
            Colors = new int[other.Colors.Length];
            for (int i = 0; i < other.Colors.Length; i++)
            {
                Colors[i] = other.Colors[i];
            }
        }
        // implementing ICloneable
        public object Clone()
        {
            // Returns a deep copy through the copy constructor.
            return new SensorGaugeModel(this);
        }
      
    }
}
