/*
 * A mutable record for one GPS reading, plus running minimum and maximum bounds for speed,
 * altitude, heading and distance, each kept in US and metric units where both exist. Every bound
 * group has a Found flag beside it, so callers can tell a real bound from the seed value. The
 * constructor calls Reset, which marks the reading invalid and seeds every minimum with
 * double.MaxValue and every maximum with double.MinValue, so any finite sample compares below the
 * first and above the second.
 */
using System;

namespace PritaRen.Core.Models
{
    public class GPS
    {
        public double latitude { get; set; }
        public double longitude { get; set; }
        public double course { get; set; }
        public double HDOP { get; set; }
        public byte GPSflags { get; set; }
        public double speed { get; set; }
        public double speed_US { get; set; }
        public double speed_Metric { get; set; }
        public DateTime UTC { get; set; }
        public DateTime UTC_OFFSET { get; set; }
        public byte numSats { get; set; }
        public double altitude_Absolute_US { get; set; }
        public double altitude_Absolute_Metric { get; set; }
        public double altitude_US { get; set; }
        public double altitude_Metric { get; set; }
        public double distance_US { get; set; }
        public double distance_Metric { get; set; }
        public double bearing { get; set; }
        /// <summary>
        /// Reset sets this to false; nothing in this class sets it back to true.
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// Stays false after Reset while the speed bounds still hold their seed values, so read it
        /// before trusting Min_Speed_* or Max_Speed_*.
        /// </summary>
        public bool Found_Speed { get; set; }
        public double Min_Speed_US { get; set; }
        public double Max_Speed_US { get; set; }
        public double Min_Speed_Metric { get; set; }
        public double Max_Speed_Metric { get; set; }
        public bool Found_Altitude { get; set; }
        public double Min_Altitude_US { get; set; }
        public double Max_Altitude_US { get; set; }
        public double Min_Altitude_Metric { get; set; }
        public double Max_Altitude_Metric { get; set; }
        public bool Found_Heading { get; set; }
        public double Min_Heading { get; set; }
        public double Max_Heading { get; set; }
        public bool Found_Distance { get; set; }
        public double Min_Distance_US { get; set; }
        public double Max_Distance_US { get; set; }
        public double Min_Distance_Metric { get; set; }
        public double Max_Distance_Metric { get; set; }


        /// <summary>
        /// Construction goes through Reset so a new instance starts with the same seeded bounds as
        /// a reset one.
        /// </summary>
        public GPS()
        {
            // ensure we're sane...
            Reset();
        }

        /// <summary>
        /// Only the validity flag, the four Found flags and the bounds are reset; position, course,
        /// speed, altitude, distance, bearing, UTC and satellite count keep whatever they held.
        /// </summary>
        public void Reset()
        {
            IsValid = false;
            Found_Speed = false;
            Min_Speed_Metric = double.MaxValue;
            Min_Speed_US = double.MaxValue;
            // double.MinValue is the most negative finite double, not the smallest positive one,
            // so a maximum seeded this way is beaten by any real value, negative ones included.
            Max_Speed_Metric = double.MinValue;
            Max_Speed_US = double.MinValue;
            Found_Altitude = false;
            Min_Altitude_Metric = double.MaxValue;
            Min_Altitude_US = double.MaxValue;
            Max_Altitude_Metric = double.MinValue;
            Max_Altitude_US = double.MinValue;
            Found_Heading = false;
            Min_Heading = double.MaxValue;
            Max_Heading = double.MinValue;
            Found_Distance = false;
            Min_Distance_Metric = double.MaxValue;
            Min_Distance_US = double.MaxValue;
            Max_Distance_Metric = double.MinValue;
            Max_Distance_US = double.MinValue;
        }
    }
}
