/*
 * Writes telemetry packets to a per-model file while logging is switched on by a configured
 * trimmer button. The constructor subscribes to trimmer clicks and model activation and starts
 * stopped; activating a model stops logging. A short click on the trigger button starts logging
 * when telemetry is active, or stops it unless the model's OneTime setting is set. While logging,
 * each PropertyChanged from the logger writes its sender bytes as one packet.
 */
using System;
using MvvmCross.Platform;
using Newtonsoft.Json;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.UI.Common
{
     public class TelemFileManager : PropertyChangedRepeater
     {
          SystemSettings _settings;
          TelemetryLogger oLogger = TelemetryLogger.GetInstance();
          MonitorStatus _monitor;
          ModelManager _modelManager;

          TelemetryLogFile _logFile;
          private byte[] pktBytes;
          bool _firstLoggingStarted = false;

          public TelemFileManager()
          {
               _settings = Mvx.Resolve<SystemSettings>();
               _monitor = Mvx.Resolve<MonitorStatus>();
               _modelManager = Mvx.Resolve<ModelManager>();

               _monitor.TrimmerClicked += HandleTrimmerClicked;
               _modelManager.ModelActivated += HandleModelChanged;
              
               ResetLogging();
          }

          private void HandleTrimmerClicked(object sender, ClickEventArgs e)
          {
               // Long clicks never toggle logging.
               if (ClickType.LongClick == e.ClickType)
                    return;

                Model mdl = _settings.CurrentModel;

                TelemFileSetup telemFileSetup = mdl.TelemFileSettings;
                if (e.Trimmer == telemFileSetup.TriggerOtfButton)
                {
                    if (IsLogging)
                    {
                        // With OneTime set, a started log cannot be stopped by the button; only a
                        // model change ends it.
                        if (!telemFileSetup.OneTime)
                        {
                            Stop_Logging_Telemetry();
                        }
                    }
                    else
                    {
                        Start_Logging_Telemetry();
                    }
                }
          }

          private bool IsLogging { get; set; }

          void HandleModelChanged(object sender, EventArgs e)
          {
               ResetLogging();
          }

          void ResetLogging()
          {
               Stop_Logging_Telemetry();
          }

          void Start_Logging_Telemetry()
          {
               if (!_monitor.TelemetryIsActive)
               {
                    return;
               }

               // Starting again while a file is open does nothing.
               if (null == _logFile)
               {
                    string filename = _settings.CurrentModel.TelemFileSettings.FileName;

                    // The file is named after the model's telemetry setting with ".tlm" appended.
                    _logFile = new TelemetryLogFile(filename + ".tlm");
                    _logFile?.StartSession();

                    // Removing the handler first keeps it from being attached twice, which would
                    // write every packet twice.
                    oLogger.PropertyChanged -= TelemetryLogger_PropertyChanged;
                    oLogger.PropertyChanged += TelemetryLogger_PropertyChanged;

                    IsLogging = true;
               }
          }

          void Stop_Logging_Telemetry()
          {
               oLogger.PropertyChanged -= TelemetryLogger_PropertyChanged;
               // Drops the file reference; the next start creates a new file object.
               _logFile = null;
               IsLogging = false;
          }

          private void TelemetryLogger_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
          {
               if (sender != null)
               {
                    if (_logFile != null)
                    {
                         // The logger passes the packet bytes as the sender of its PropertyChanged
                         // event.
                         pktBytes = (byte[])sender;
                         // pkt_byte[] is for packet data update notification. Record telemetry only.

                         try
                         {
                              _logFile.WritePacket(pktBytes);
                         }
                         catch (Exception e1)
                         {
                              // Write failures are swallowed so that one bad write does not end
                              // the logging session.
                              var msg = e1.Message;
                         }
                    }
               }
          }
     }
}
