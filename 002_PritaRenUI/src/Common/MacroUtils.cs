/*
 * Builds two static lookup tables the first time the class is touched. The first maps fixed
 * English sensor titles to localized strings from the app's Android string resources. The second
 * is a two-level map from category to macro, parsed from a JSON asset packaged with the app. The
 * JSON pass depends on the first table: each category name and macro name goes through
 * GetSensorLangValue before it is stored, so keys become localized titles wherever a match exists
 * and stay as written in the JSON otherwise. Callers read the parsed result through GetJsonData
 * and translate single titles with GetSensorLangValue.
 */
using Android.App;
using Android.OS;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Java.Util;
using Android.Content;


namespace PritaRen.UI.Common
{
    public class MacroUtils
    {
        /// <summary>
        /// Maps each English sensor title to its localized display text. It is null until
        /// FillSensorLangTitlesvalues runs, and that null check is what keeps
        /// InitializeSensorDictionary from rebuilding the tables.
        /// </summary>
        private static Dictionary<string, string> _sensorLangTitleList;
        /// <summary>
        /// Maps each category to a map of macro name to macro value, and InitJsonData rebuilds it
        /// in place. Its initializer runs before the static constructor body, so it already exists
        /// when InitJsonData clears it.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _dictionary = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Holds the raw text of the JSON asset from the most recent InitJsonData call.
        /// </summary>
        private static string _response;

        static string CurrentLang = Locale.Default.Language;
        /// <summary>
        /// Runs once, before the first access to any static member. The resource table is filled
        /// first because InitJsonData looks up every JSON key in it. An exception here, such as a
        /// duplicate key, surfaces as TypeInitializationException, and the class cannot be used
        /// afterwards.
        /// </summary>
        static MacroUtils()
        {
            if (_sensorLangTitleList == null)
            {
                FillSensorLangTitlesvalues();
                InitJsonData();
            }
        }

        /// <summary>
        /// Does work only while _sensorLangTitleList is null. Once the static constructor has
        /// filled it, a call here returns without touching either table.
        /// </summary>
        public static void InitializeSensorDictionary()
        {
            if (_sensorLangTitleList == null)
            {
                FillSensorLangTitlesvalues();
                InitJsonData();
            }
        }

        /// <summary>
        /// Matches title against the keys, ignoring case and surrounding whitespace, by scanning
        /// every entry rather than using a hashed lookup. For example, " rpm" matches the key "RPM"
        /// and returns its localized string. When nothing matches, First throws and the catch
        /// returns the title unchanged, so unknown JSON names pass through as they are. A null
        /// title throws inside the lambda and likewise comes back as null.
        /// </summary>
        public static string GetSensorLangValue(string title)
        {
            try
            {
                var pair = _sensorLangTitleList.Where(p => (p.Key.ToLower().Trim() == title.ToLower().Trim())).First();
                return pair.Value;
            }
            catch (Exception)
            {
                return title;
            }
        }

        /// <summary>
        /// Replaces the table with a new one, mapping each fixed English title to its resource
        /// string for the current language. Add compares keys case-sensitively, so "Flight Log" and
        /// "Flightlog" are separate entries. A repeated key here would make Add throw
        /// ArgumentException.
        /// </summary>
        private static void FillSensorLangTitlesvalues()
        {
            _sensorLangTitleList = new Dictionary<string, string>();

            // Uses Application.Context rather than an Activity. The table is built once, so the
            // strings reflect the language at that moment and are not read again if the language
            // changes later.
            _sensorLangTitleList.Add("Empty", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Empty));
            _sensorLangTitleList.Add("RPM", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RPM));
            _sensorLangTitleList.Add("Volts", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Volts));
            _sensorLangTitleList.Add("Temperature", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Temperature));
            _sensorLangTitleList.Add("Amps", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Amps));
            _sensorLangTitleList.Add("GPS", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_GPS));
            _sensorLangTitleList.Add("ESC", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESC));
            _sensorLangTitleList.Add("Smart ESC", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_SmartESC));
            _sensorLangTitleList.Add("Rx Pack mAh", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RxMAH));
            _sensorLangTitleList.Add("Flight Pack mAh", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_FlightPackMAH));
            _sensorLangTitleList.Add("Rx V", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RxV));
            _sensorLangTitleList.Add("Flight Log", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_FlightLog));
            _sensorLangTitleList.Add("Smart Battery", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_SmartBattery));
            _sensorLangTitleList.Add("Not Bound", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_NotBound));
            _sensorLangTitleList.Add("No Data", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_NoData));
            _sensorLangTitleList.Add("Flight Pack Voltage", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RxAndFrSkyFlyBatteryVoltage));
            _sensorLangTitleList.Add("RX Voltage", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RxVoltage));
            _sensorLangTitleList.Add("Flightlog", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Flightlog));
            _sensorLangTitleList.Add("Trans.Batt. % age", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_TransBatt__age));
            _sensorLangTitleList.Add("UserTrans.Batt.Volt.", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_UserTransBattVolt_));
            _sensorLangTitleList.Add("Frame Loss", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_FrameLoss));
            _sensorLangTitleList.Add("Holds", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Holds));
            _sensorLangTitleList.Add("Receiver", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Receiver));
            _sensorLangTitleList.Add("Min Temperature", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MinTemperature));
            _sensorLangTitleList.Add("Max Temperature", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MaxTemperature));
            _sensorLangTitleList.Add("Min RPM", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MinRPM));
            _sensorLangTitleList.Add("Max RPM", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MaxRPM));
            _sensorLangTitleList.Add("Flight Pack", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_FlightPack));
            _sensorLangTitleList.Add("Voltage", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Voltage));
            _sensorLangTitleList.Add("Min Voltage", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MinVoltage));
            _sensorLangTitleList.Add("Max Voltage", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MaxVoltage));
            _sensorLangTitleList.Add("Min Speed", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MinSpeed));
            _sensorLangTitleList.Add("Max Speed", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MaxSpeed));
            _sensorLangTitleList.Add("Current", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Current));
            _sensorLangTitleList.Add("ESC RPM", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESCRPM));
            _sensorLangTitleList.Add("ESC_voltsInput", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESC_voltsInput));
            _sensorLangTitleList.Add("ESC_tempFET", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESC_tempFET));
            _sensorLangTitleList.Add("ESC_currentMotor", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESC_currentMotor));
            _sensorLangTitleList.Add("ESC_tempBEC", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESC_tempBEC));
            _sensorLangTitleList.Add("ESC_currentBEC", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESC_currentBEC));
            _sensorLangTitleList.Add("ESC_voultsBEC", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESC_voultsBEC));
            _sensorLangTitleList.Add("ESC_throttle", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESC_throttle));
            _sensorLangTitleList.Add("ESC_powerOut", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ESC_powerOut));
            _sensorLangTitleList.Add("GPS Altitude", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_GPSAltitude));
            _sensorLangTitleList.Add("Latitude", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Latitude));
            _sensorLangTitleList.Add("Longitude", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Longitude));
            _sensorLangTitleList.Add("GPSLOC_course", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_GPSLOC_course));
            _sensorLangTitleList.Add("HDOP", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_HDOP));
            _sensorLangTitleList.Add("$utc", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_utc_));
            _sensorLangTitleList.Add("GPS No of Satellites", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_GPSNoOfSatellites));
            _sensorLangTitleList.Add("GPS Distance", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_GPSDistance));
            _sensorLangTitleList.Add("QOS", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_QOS));
            _sensorLangTitleList.Add("Remote Receiver A", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RemoteReceiverA));
            _sensorLangTitleList.Add("Remote Receiver B", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RemoteReceiverB));
            _sensorLangTitleList.Add("Remote Receiver L", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RemoteReceiverL));
            _sensorLangTitleList.Add("Min Rx Voltage", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MinRxVoltage));
            _sensorLangTitleList.Add("Max Rx Voltage", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_MaxRxVoltage));
            _sensorLangTitleList.Add("Transmitter", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Transmitter));
            _sensorLangTitleList.Add("Tx Battery", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_TxBattery));
            _sensorLangTitleList.Add("Tx Battery%", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_TxBattery_));
            _sensorLangTitleList.Add("Drive Mode", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_DriveMode));
            _sensorLangTitleList.Add("Trims", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Trims));
            _sensorLangTitleList.Add("Throttle Trim Clicks", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ThrottleTrimClicks));
            _sensorLangTitleList.Add("Steering Trim Clicks", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_SteeringTrimClicks));
            _sensorLangTitleList.Add("TIMER", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_TIMER));
            _sensorLangTitleList.Add("Remaining Time 1", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RemainingTime1));
            _sensorLangTitleList.Add("Remaining Time 2", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RemainingTime2));
            _sensorLangTitleList.Add("Remaining Time 3", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RemainingTime3));
            _sensorLangTitleList.Add("Remote Receiver R", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_RemoteReceiverR));
            _sensorLangTitleList.Add("Signal Strength", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_SignalStrength));
            _sensorLangTitleList.Add("UNITS", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_UNITS));
            _sensorLangTitleList.Add("Length", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_Length));
            _sensorLangTitleList.Add("Analog Switch Position", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_AnalogSwitchPosition));
            _sensorLangTitleList.Add("Throttle Stick", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_ThrottleStick));
            _sensorLangTitleList.Add("Steering Stick", Android.App.Application.Context.Resources.GetString(Resource.String.SensorType_SteeringStick));


        }


        /// <summary>
        /// Expects the asset to be an object whose properties are categories, each holding an
        /// object of macro name to string value, such as {"GPS": {"Latitude": "x"}}. With that
        /// input, the outer key becomes the localized GPS title and the inner key the localized
        /// Latitude title, while "x" is kept untranslated. It returns the same shared dictionary
        /// that GetJsonData exposes.
        /// </summary>
        protected static Dictionary<string, Dictionary<string, string>> InitJsonData()
        {
            // Clearing first lets a second call rebuild the table; without it, Add would throw on
            // the first category already present.
            _dictionary.Clear();
            var currentLang = Locale.Default.Language;
            // Disposing the reader right after ReadToEnd also closes the asset stream, so parsing
            // works only from the string kept in _response.
            using (var reader = new StreamReader(Android.App.Application.Context.Assets.Open("macrojson.json")))
                _response = reader.ReadToEnd();
            // Json.NET deserializes each nested object as a JObject inside the object-typed
            // values, which is why value is handled dynamically below.
            var categories = JsonConvert.DeserializeObject<Dictionary<string, object>>(_response);
            // Called before any lookups so the title table is present. On the static-constructor
            // path it is already filled, so this returns without doing anything.
            InitializeSensorDictionary();
            foreach (var item in categories)
            {

                Dictionary<string, string> macros = new Dictionary<string, string>();
                string category = GetSensorLangValue(item.Key);
                // Enumerating a JObject yields its properties, each with a Name and a Value. The
                // explicit cast on the next line converts the value token to its string form.
                dynamic value = item.Value;
                foreach (var subItem in value)
                {
                    // Two macro names in one category that repeat, or that translate to the same
                    // title, make Add throw ArgumentException. Categories added before the failure
                    // stay in _dictionary.
                    macros.Add((string)GetSensorLangValue(subItem.Name), (string)subItem.Value);
                }
                // Category keys follow the same rule: two categories that translate to the same
                // title throw ArgumentException here.
                _dictionary.Add(category, macros);
            }

            return _dictionary;
        }

        /// <summary>
        /// Returns the shared instance itself, not a copy, so a caller that edits it changes what
        /// every later caller sees.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetJsonData()
        {
            return _dictionary;
        }
    }
}
