/*
 * Implements the command actions and TAPI event handlers of the main view model. InitializeLine
 * matches SelectedTapiLine against the manager's lines by name, subscribes to that line's events,
 * monitors it and stores it in MyTapiLine. Dial, Drop, Transfer, Accept and Answer act on
 * MyTapiLine or MyCurrentCall and append results to TapiMessages instead of throwing.
 * line_CallStateChanged keeps MyCurrentCall and the Can* flags in step with call-state events,
 * marshalling the log and some flags onto the UI dispatcher.
 */
using System;
using System.Windows;

using PTM.Atapi;

namespace AltTAPI_Test_Tool.ViewModel
{
    public partial class MainViewModel
    {
        public void InvokeTAPI()
        {            
        }

        private void InitializeLine()
        {
            // A null or empty selection stops here with only a status message.
            if (String.IsNullOrEmpty(SelectedTapiLine))
            {
                TapiLineStatus = "No line selected!!!";
                return;
            }

            bool found = false;
            
            // Every line is checked, not just the first match, so duplicate names each get
            // monitored and MyTapiLine ends as the last of them.
            foreach (TapiLine tapiLine in MyTapiManager.Lines)
            {
                if (tapiLine.Name == SelectedTapiLine)
                {
                    found = true;
                    try
                    {
                        // Removing before adding keeps one handler per event when the same line is
                        // initialized again.
                        tapiLine.CallStateChanged -= line_CallStateChanged;
                        tapiLine.CallStateChanged += line_CallStateChanged;
                        tapiLine.Changed -= line_Changed;
                        tapiLine.Changed += line_Changed;
                        if (tapiLine.IsOpen)
                        {
                            tapiLine.Close();

                        }
                        tapiLine.Monitor();
                        // Assigned only after Monitor returns, so a TapiException leaves
                        // MyTapiLine as it was.
                        MyTapiLine = tapiLine;
                        TapiLineStatus = tapiLine.Name + " Initialized";
                        TapiInitialized = true;
                        // Dialing is enabled right away; later call-state events change it.
                        CanDial = true;
                    }
                    catch (TapiException e)
                    {
                        TapiLineStatus = tapiLine.Name + " Failed";

                        TapiInitialized = false;
                        MessageBox.Show(e.Message + " at: " + e.StackTrace);

                    }
                }
            }
            // Status is replaced here only when no line name matched, including when the manager
            // has no lines.
            if (false == found)
            {
                TapiInitialized = false;
                TapiLineStatus = "Line not recognized by TAPI driver";
            }
           
        }

        void line_Changed(object sender, LineInfoChangeEventArgs e)
        {

            // Appends with no newline, so successive change notices run together in the log.
            TapiMessages += "line_changed" + e.Change.ToString();
            
        }

        private void Dial()
        {
            try
            {
                // The returned call becomes MyCurrentCall; any exception, for example when no line
                // has been initialized yet, is logged instead of thrown.
                MyCurrentCall = MyTapiLine.MakeCall(DialNumber);
                TapiMessages += "dialed" + Environment.NewLine;
            }
            catch (Exception e)
            {
                TapiMessages += "dial failed: " + e.Message + Environment.NewLine;

            }
        }

        private void Drop()
        {
            try
            {
                // Owners drop directly; otherwise the call first takes owner privilege and then
                // reads the feature set to decide whether to drop.
                if (MyCurrentCall.Privilege == Privilege.Owner)
                {
                    MyCurrentCall.Drop();
                }
                else
                {
                    MyCurrentCall.Privilege = Privilege.Owner;
                    CallFeatureSet featureSet = MyCurrentCall.Features;
                    if (featureSet.CanDrop)
                    {
                        MyCurrentCall.Drop();
                    }
                    else
                    {
                        // When dropping is not offered, only the flag value is logged, with no
                        // newline.
                        TapiMessages += "CanDrop: " + featureSet.CanDrop;
                    }
                }
                TapiMessages += "dropped" + Environment.NewLine;
                // CanDrop is cleared on both paths; the next call-state event sets it again.
                CanDrop = false;
            }
            catch (Exception e)
            {
                TapiMessages += "drop failed: " + e.Message + Environment.NewLine;
                CanDrop = false;
            }
        }

        private void Transfer()
        {
            try
            {
                // Privilege is raised to owner first; the feature set then decides whether a blind
                // transfer is attempted.
                if (MyCurrentCall.Privilege != Privilege.Owner)
                {
                    MyCurrentCall.Privilege = Privilege.Owner;
                }
                CallFeatureSet featureSet = MyCurrentCall.Features;
                if (featureSet.CanBlindTransfer)
                {
                    // Transfers to a fixed destination string with a fixed second argument;
                    // DialNumber is not used here.
                    MyCurrentCall.BlindTransfer("18", 0);
                }
                else
                {
                    TapiMessages += "Transfer: " + featureSet.CanBlindTransfer;
                }
                
                TapiMessages += "transferred" + Environment.NewLine;
                CanTransfer = false;
            }
            catch (Exception e)
            {
                TapiMessages += "transfer failed: " + e.Message + Environment.NewLine;
                CanTransfer = false;
            }
        }

        private void Accept()
        {
            try
            {
                if (MyCurrentCall.Privilege == Privilege.Owner)
                {
                    MyCurrentCall.Accept();
                }
                else
                {
                    MyCurrentCall.Privilege = Privilege.Owner;
                    CallFeatureSet featureSet = MyCurrentCall.Features;
                    if (featureSet.CanAccept)
                    {
                        // Begins an asynchronous accept; EndAccept runs in the completion
                        // callback, where a TapiException is logged rather than propagated.
                        MyCurrentCall.BeginAccept(ar => {
                            try
                            {
                                MyCurrentCall.EndAccept(ar);
                            }
                            catch (TapiException te)
                            {
                                TapiMessages += "TapiException: " + te.Message + Environment.NewLine;
                            }
                        },
                        null);
                    }
                    else 
                    {
                        TapiMessages += "CanAccept: " + featureSet.CanAccept + Environment.NewLine;
                    }
                }
                // Logged as soon as the accept is started or the feature flag is reported, before
                // any asynchronous completion.
                TapiMessages += "accepted" + Environment.NewLine;
                CanAccept = false;
            }
            catch (Exception e)
            {
                // Unlike Drop and Transfer, this path leaves the flag unchanged when an exception
                // is caught.
                TapiMessages += "accept failed: " + e.Message + Environment.NewLine;
            }
        }

        private void Answer()
        {
            try
            {
                if (MyCurrentCall.Privilege == Privilege.Owner)
                {               
                    MyCurrentCall.Answer();
                }
                else
                {
                    MyCurrentCall.Privilege = Privilege.Owner;
                    CallFeatureSet featureSet = MyCurrentCall.Features;
                    if (featureSet.CanAnswer)
                    {
                        // Mirrors Accept: an asynchronous answer whose completion callback ends it
                        // and logs any TapiException.
                        MyCurrentCall.BeginAnswer(ar => {
                            try
                            {
                                MyCurrentCall.EndAnswer(ar);
                            }
                            catch(TapiException te)
                            {
                                TapiMessages += "TapiException: " + te.Message + Environment.NewLine;
                            }
                        },
                        null);
                    }
                    else
                    {
                        TapiMessages += "CanAnswer: " + featureSet.CanAnswer + Environment.NewLine;
                    }
                }
                TapiMessages += "answerred" + Environment.NewLine;
                CanAnswer = false;
            }
            catch (Exception e)
            {
                TapiMessages += "answer failed: " + e.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Raised by the library, possibly off the UI thread; the log, CanDial and CanDrop are
        /// marshalled through the dispatcher, and the other flags are set directly.
        /// </summary>
        void line_CallStateChanged(object sender, CallStateEventArgs e)
        {
            try
            {
                // Dispatcher Invoke runs the append on the UI thread and waits for it before this
                // handler continues.
                GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(new Action(() => TapiMessages += e.Call.CallerId + " -> " + e.Call.CalledId + " /// " + e.Call.Id + " //// " + e.OldCallState + " -> " + e.CallState + Environment.NewLine));

                // For example, a call moving from Connected to Disconnected re-enables dialing,
                // while Offering or Connected disables it.
                if (e.CallState == CallState.Disconnected || e.CallState == CallState.Idle)
                {
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(new Action(() => CanDial = true));
                }
                else
                {
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(new Action(() => CanDial = false));
                }
                if (e.CallState == CallState.Offering)
                {
                    // Only offered calls replace MyCurrentCall; events for other calls still
                    // update the flags below.
                    MyCurrentCall = e.Call;
                }
                CanAccept = e.Call.Features.CanAccept;
                CanAnswer = e.Call.Features.CanAnswer;
                // The feature is read here and captured in a local so the UI-thread lambda sets
                // the value seen by this event.
                var candrop = e.Call.Features.CanDrop;
                GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(new Action(()=>CanDrop = candrop));                                 
                CanTransfer = e.Call.Features.CanBlindTransfer;
                // Logs the four flags in the order answer, accept, transfer, drop.
                GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(new Action(() => TapiMessages += CanAnswer + " // " + CanAccept + " // " + CanTransfer + " // " + CanDrop + Environment.NewLine));


            }
            catch (Exception ex)
            {
                // Any failure while handling the event is logged with its stack trace instead of
                // propagating out of the handler.
                GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(new Action(() => TapiMessages += "callStateChanged failed: " + ex.Message + " at: " + ex.StackTrace + Environment.NewLine));
            }
        }
    }
}
