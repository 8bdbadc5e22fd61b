/*
 * Finds and clears the use of the current model that a transmitter control is bound to.
 * Assignments lists every use in the model, each with the settings object and the name of the
 * property that holds its control. Get reads that property by reflection. IsSameControl compares
 * controls by halving their enum values. GetTrimmerAssignment reports the first match in that
 * order. UnassignTrimmer writes Trimmer.None into every match for one use. The model is resolved
 * from SystemSettings afresh on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Tells which use of the current model a control of the transmitter is assigned to, read
    /// from the model's on-the-fly button fields. Both values of a Norm/Rev pair name one control.
    /// </summary>
    public class TrimmerManager
    {
        /// <summary>
        /// Same lookup for callers that do not need the reversal flag.
        /// </summary>
        public TrimmerUse? GetTrimmerAssignment(Trimmer trimmer)
        {
            bool isReversed;
            return GetTrimmerAssignment(trimmer, out isReversed);
        }

        /// <summary>
        /// isReversed tells whether the control is assigned by its reversed value.
        /// </summary>
        public TrimmerUse? GetTrimmerAssignment(Trimmer trimmer, out bool isReversed)
        {
            // Assignments is lazy, so the search stops reading properties at the first match. If
            // one control holds several uses, the earliest one wins: drive-mode uses come before
            // model-wide ones, and within a mode steering comes before throttle.
            foreach (var assignment in Assignments(Mvx.Resolve<SystemSettings>().CurrentModel))
            {
                var assigned = Get(assignment);
                if (IsSameControl(assigned, trimmer))
                {
                    // Reversal is taken from the stored value rather than from the value passed
                    // in, so asking with either half of a pair gives the same answer.
                    isReversed = TrimmerHelper.IsReversed(assigned);
                    return assignment.Item1;
                }
            }
            // The out value must be set on every path; a null result means no use holds the
            // control.
            isReversed = false;
            return null;
        }

        /// <summary>
        /// Frees the control from the use in every drive mode and mix.
        /// </summary>
        public void UnassignTrimmer(Trimmer trimmer, TrimmerUse use)
        {
            // Unlike the lookup, this visits every entry instead of stopping at the first match.
            // Setting a property here does not alter the DriveModes or Mixes collections being
            // enumerated.
            foreach (var assignment in Assignments(Mvx.Resolve<SystemSettings>().CurrentModel))
            {
                // Both the use and the control must match, so the same control held for another
                // use keeps its assignment.
                if (assignment.Item1 == use && IsSameControl(Get(assignment), trimmer))
                {
                    // Item3 must name a public, writable Trimmer property on the runtime type of
                    // Item2.
                    assignment.Item2.GetType().GetProperty(assignment.Item3).SetValue(assignment.Item2, Trimmer.None);
                }
            }
        }

        /// <summary>
        /// Integer halving pairs 2k with 2k+1: values 4 and 5 both give 2, while 6 gives 3.
        /// Excluding None keeps an empty slot from matching any control.
        /// </summary>
        private static bool IsSameControl(Trimmer assigned, Trimmer trimmer)
        {
            return assigned != Trimmer.None && (int)assigned / 2 == (int)trimmer / 2;
        }

        private static Trimmer Get(Tuple<TrimmerUse, object, string> assignment)
        {
            // The cast unboxes, so the named property must be of type Trimmer.
            return (Trimmer)assignment.Item2.GetType().GetProperty(assignment.Item3).GetValue(assignment.Item2);
        }

        /// <summary>
        /// Each use with the object and the name of the property that holds its control.
        /// </summary>
        private static IEnumerable<Tuple<TrimmerUse, object, string>> Assignments(Model model)
        {
            // Each drive mode yields the same fifteen fixed uses, followed by up to four aux
            // features.
            foreach (var mode in model.DriveModes)
            {
                // nameof only supplies the property name string; the lookup runs on the runtime
                // type of mode.Steering, whichever class is named here.
                yield return Tuple.Create(TrimmerUse.SteeringExpo, (object)mode.Steering, nameof(ChannelGroup.ExpoOtfButton));
                yield return Tuple.Create(TrimmerUse.SteeringRate, (object)mode.Steering, nameof(SteeringSettings.RateOtfButton));
                yield return Tuple.Create(TrimmerUse.SteeringSpeed, (object)mode.Steering, nameof(ChannelGroupBase.SpeedOtfButton));
                yield return Tuple.Create(TrimmerUse.SteeringTrim, (object)mode.Steering, nameof(ChannelGroup.TrimOtfButton));
                yield return Tuple.Create(TrimmerUse.ThrottleAwd, (object)mode.ThrottleBrake, nameof(ThrottleBrakeSettings.AwdOtfButton));
                yield return Tuple.Create(TrimmerUse.ThrottleBrakeRate, (object)mode.ThrottleBrake, nameof(ThrottleBrakeSettings.BrakeRateOtfButton));
                yield return Tuple.Create(TrimmerUse.ThrottleExpo, (object)mode.ThrottleBrake, nameof(ChannelGroup.ExpoOtfButton));
                yield return Tuple.Create(TrimmerUse.ThrottleIdleUp, (object)mode.ThrottleBrake, nameof(ThrottleBrakeSettings.IdleUpOtfButton));
                yield return Tuple.Create(TrimmerUse.ThrottleSpeed, (object)mode.ThrottleBrake, nameof(ChannelGroupBase.SpeedOtfButton));
                yield return Tuple.Create(TrimmerUse.ThrottleTC, (object)mode.ThrottleBrake, nameof(ThrottleBrakeSettings.TCOtfButton));
                yield return Tuple.Create(TrimmerUse.ThrottleRate, (object)mode.ThrottleBrake, nameof(ThrottleBrakeSettings.ThrottleRateOtfButton));
                yield return Tuple.Create(TrimmerUse.ThrottleTrim, (object)mode.ThrottleBrake, nameof(ChannelGroup.TrimOtfButton));
                yield return Tuple.Create(TrimmerUse.AvcPriority, (object)mode.Avc, nameof(AvcSettings.SteeringPriorityOtfButton));
                yield return Tuple.Create(TrimmerUse.AvcSteering, (object)mode.Avc, nameof(AvcSettings.SteeringGainOtfButton));
                yield return Tuple.Create(TrimmerUse.AvcThrottle, (object)mode.Avc, nameof(AvcSettings.ThrottleGainOtfButton));
                // Aux1Input, Aux1Speed, Aux2Input ... follow each other in TrimmerUse.
                foreach (var aux in mode.AuxFeatures.Take(4).Select((settings, i) => new { settings, i }))
                {
                    // Feature i, counted from 0, maps to Aux1Input + 2i and Aux1Speed + 2i; for
                    // example, i = 2 gives the third Input value. Take(4) ignores any further
                    // features.
                    yield return Tuple.Create(TrimmerUse.Aux1Input + 2 * aux.i, (object)aux.settings, nameof(AuxSettings.InputOtfButton));
                    yield return Tuple.Create(TrimmerUse.Aux1Speed + 2 * aux.i, (object)aux.settings, nameof(ChannelGroupBase.SpeedOtfButton));
                }
            }
            // Model-wide uses are yielded once, after all drive modes.
            yield return Tuple.Create(TrimmerUse.DriveMode, (object)model, nameof(Model.DriveModeOtfButton));
            yield return Tuple.Create(TrimmerUse.Timer1, (object)model.Timer1Settings, nameof(TimerSettings.OtfButton));
            yield return Tuple.Create(TrimmerUse.Timer2, (object)model.Timer2Settings, nameof(TimerSettings.OtfButton));
            yield return Tuple.Create(TrimmerUse.Timer3, (object)model.Timer3Settings, nameof(TimerSettings.OtfButton));
            yield return Tuple.Create(TrimmerUse.Timer1Announce, (object)model.AlertSettings.Timer1, nameof(TimerAlertSettings.OtfButton));
            yield return Tuple.Create(TrimmerUse.Timer2Announce, (object)model.AlertSettings.Timer2, nameof(TimerAlertSettings.OtfButton));
            yield return Tuple.Create(TrimmerUse.Timer3Announce, (object)model.AlertSettings.Timer3, nameof(TimerAlertSettings.OtfButton));
            // Each mix yields the same two uses, so unassigning MixInput clears it in every mix
            // that holds the control.
            foreach (var mix in model.Mixes)
            {
                yield return Tuple.Create(TrimmerUse.MixInput, (object)mix, nameof(Mix.InputOtfButton));
                yield return Tuple.Create(TrimmerUse.MixActivation, (object)mix, nameof(Mix.ActivationOtfButton));
            }
            yield return Tuple.Create(TrimmerUse.TelemetryFileLogging, (object)model.TelemFileSettings, nameof(TelemFileSetup.TriggerOtfButton));
        }
    }
}
