using System;
using System.Linq;
using System.Runtime.InteropServices;
using PritaRen.Core.Models.Smart;

namespace PritaRen.UI.Common.Smart
{
    /// <summary>
    /// A smart-battery telemetry packet: Type is its SmartBatterySensorType and Index the battery
    /// (0 or 1). A cells frame gives the cell count in Level and up to five cell voltages in
    /// millivolts; an ID frame the cycle count in Values[0]; a real-time frame the capacity level
    /// in percent in Level, then the discharge current in hundredths of an amp, the capacity used
    /// in mAh, the lowest and the highest cell voltage in millivolts and the pack voltage in
    /// hundredths of a volt. All bits set (0xFFFF, 0xFF, or 0x7F for the temperature in degrees)
    /// means no reading.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [Serializable]
    public struct RawSmartBatteryPacket
    {
        public byte ID;
        public byte SecondaryID;
        public byte Type;
        public byte Index;
        public sbyte Temperature;
        public byte Level;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5, ArraySubType = UnmanagedType.U2)]
        public ushort[] Values;

        public SmartBattery ParsePacket()
        {
            var battery = new SmartBattery { Index = Index, LatestType = (SmartBatterySensorType)Type };
            Set(battery.Temperature, Temperature, Temperature != sbyte.MaxValue);
            switch (battery.LatestType)
            {
                case SmartBatterySensorType.Battery_Cells:
                    battery.CellCount = Math.Min((int)Level, Values.Length);
                    battery.CellVoltages = Values.Take(battery.CellCount)
                        .Select(v => new VerifiableField<double> { Value = v / 1000.0, IsValid = v != ushort.MaxValue }).ToArray();
                    Set(battery.Voltage, (float)battery.CellVoltages.Sum(c => c.Value),
                        battery.CellCount > 0 && battery.CellVoltages.All(c => c.IsValid));
                    break;
                case SmartBatterySensorType.Battery_Id:
                    Set(battery.Cycles, Values[0], Values[0] != ushort.MaxValue);
                    break;
                case SmartBatterySensorType.Battery_Realtime:
                    Set(battery.CapacityLevel, Level, Level != byte.MaxValue);
                    Set(battery.DischargeCurrent, Values[0] / 100f, Values[0] != ushort.MaxValue);
                    Set(battery.CapacityUsage, Values[1], Values[1] != ushort.MaxValue);
                    battery.Imbalance = (Values[3] - Values[2]) / 1000f;
                    Set(battery.Voltage, Values[4] / 100f, Values[4] != ushort.MaxValue);
                    break;
            }
            return battery;
        }

        private static void Set<T>(VerifiableField<T> field, T value, bool isValid)
        {
            field.Value = value;
            field.IsValid = isValid;
        }
    }
}
