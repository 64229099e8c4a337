using System;
using System.Linq;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.Threading;

namespace LorvoTec
{
    //! thread command that loads the highscores from storage
    public class ThreadCommandStorageUpdate : ThreadCommand
    {
        public ThreadCommandStorageUpdate() {}

        public override void Execute()
        {
            // Runs the highscore load from disk before the base command finishes.
            HighscoreComponent.Global.DoLoadFromDisk();
            base.Execute();

        }
    }

    //! Defines and controls storage I/O, handling connection and save file I/O
    public class StorageManager
    {
        //! singleton
        static StorageManager Inst;

        //! exported properties and flags
        StorageDevice m_StorageDevice;
        bool m_DeviceRequested;
        public bool TriggerError = false;

        //! storage device and save info
        StorageContainer m_StorageContainer;
        string m_FileName;
        StorageConsumer m_Consumer;

        // status, used to handle file save/load operations in a thread safe way
        volatile StorageState m_State;

        //! singleton
        public static StorageManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new StorageManager();
            }
            return Inst;
        }

        //! return state to user
        public StorageState State { get { return m_State; } }

        //! ctor
        public StorageManager()
        {
            m_StorageDevice = null;
            m_State = StorageState.Wait;
        }

        //! init, try to connect
        public void Init()
        {
            // Subscribed once. Init must not run twice, or the handler runs twice per change.
            StorageDevice.DeviceChanged += new EventHandler<EventArgs>(DeviceChangedHandler);
            RequestDevice();
        }

        // handle if device is pulled, etc
        private void DeviceChangedHandler(object sender, EventArgs e)
        {
            // Only a working connection is torn down. The reset to Wait makes Update request a
            // device again.
            if (m_State == StorageState.OK)
            {
                m_DeviceRequested = false;
                m_State = StorageState.Wait;
                m_StorageDevice = null;
                m_StorageContainer.Dispose();
                m_StorageContainer = null;
            }
        }

        //! ask the xbox to connect to something
        private void RequestDevice()
        {
            // No selector is shown while the Guide is open. m_DeviceRequested stays false, so
            // Update tries again on a later frame.
            if (!Guide.IsVisible)
            {
                try
                {
                    // Set before the async call so that Update does not start a second request
                    // while this one is pending.
                    m_DeviceRequested = true;
                    Guide.BeginShowStorageDeviceSelector(new AsyncCallback(GenericStorageCallback), null);
                }
                catch (Exception Ex)
                {
                    // Cleared on failure so Update can retry.
                    m_DeviceRequested = false;
                    Debug.GetInstance().AddText("Storage.E: " + Ex.Message);
                }
            }
        }

        // no storage, user has acknowledged
        public void CommitNoStorage()
        {
            // Moves from the error state to accepted no-storage. In that state Update no longer
            // asks for a device.
            if (m_State == StorageState.NoStorageError)
            {
                m_State = StorageState.NoStorage;
            }

        }

        // user has selected storage
        public void SelectStorage()
        {
            // Going back to Wait with no pending request makes the next Update show the selector
            // again.
            if (m_State == StorageState.NoStorageError)
            {
                m_State = StorageState.Wait;
                m_DeviceRequested = false;
                m_StorageDevice = null;
                m_StorageContainer = null;
            }
        }

        //! request a device / update
        public void Update()
        {
            // An error set by the callback is reported on the game thread, to the top state.
            if (TriggerError)
            {
                TriggerError = false;
                GameStateStack.GetInstance().StorageManagerError();
            }

            // A request is made only while waiting, when nothing is pending, and when there is no
            // connected device.
            if ((m_State == StorageState.Wait) &&
                (!m_DeviceRequested) &&
                (!IsStorageDeviceValid()))
            {
                RequestDevice();
            }
        }

        //! test device connection
        public bool IsStorageDeviceValid()
        {
            return ((m_StorageDevice != null) && (m_StorageDevice.IsConnected));
        }

        //! cb, redirect
        private static void GenericStorageCallback(IAsyncResult result)
        {
            // The static callback sends the work to the singleton. It runs on the async completion
            // thread, not the game thread.
            GetInstance().DoGenericStorageCallback(result);
        }

        //! connect callback
        private void DoGenericStorageCallback(IAsyncResult result)
        {
            if ((result != null) && (result.IsCompleted))
            {
                // A null result or a disconnected device counts as no storage.
                m_StorageDevice = Guide.EndShowStorageDeviceSelector(result);
                result = null;

                try
                {
                    if (IsStorageDeviceValid())
                    {
                        OpenContainer();
                        // OK is set only after the container opens, so callers that see OK can use
                        // the container.
                        m_State = StorageState.OK;
                    }
                    else
                    {
                        m_State = StorageState.NoStorageError;
                        // The error state waits for CommitNoStorage or SelectStorage before
                        // anything else happens.
                        TriggerError = true;
                    }
                }
                catch (Exception Ex)
                {
                    Debug.GetInstance().AddText("Storage exception: " + Ex.Message);
                    // Any failure goes back to Wait with no device, so Update asks the player
                    // again.
                    m_State = StorageState.Wait;
                    m_DeviceRequested = false;
                    m_StorageDevice = null;
                }
                // Cleared only once the state has left Wait, so Update does not open a second
                // selector.
                m_DeviceRequested = false;
            }
        }

        //! if busy, wait
        public void WaitForStorage()
        {
            // Busy-waits until the callback leaves Wait. Calling this on the thread that must run
            // the callback blocks forever.
            while (State == LorvoTec.StorageState.Wait)
            {
                Thread.Sleep(1);
            }
        }

        //! close
        private void CloseContainer()
        {
            if (m_StorageContainer != null)
            {
                m_StorageContainer.Dispose();
                m_StorageContainer = null;
            }
        }

        //! open
        private void OpenContainer()
        {
            // The container is named after the game title, so saves from the same title share it.
            m_StorageContainer = m_StorageDevice.OpenContainer(GameProgress.GetTitle());
        }

        //! flush change, release and re-open, again to flush
        public void CommitContainer()
        {
            try
            {
                if (IsStorageDeviceValid())
                {
                    // Writes are flushed by closing the container and opening it again.
                    CloseContainer();
                    OpenContainer();
                }
            }
            catch (Exception Ex)
            {
                Debug.GetInstance().AddText("Storage exception (cc): " + Ex.Message);
                m_State = StorageState.Wait;
                m_DeviceRequested = false;
                m_StorageDevice = null;
            }
        }

        //! test state
        public bool IsStorageContainerValid()
        {
            return (IsStorageDeviceValid() && (m_StorageContainer != null));
        }

        //! get device
        public StorageDevice GetStorageDevice()
        {
            return m_StorageDevice;
        }

        //! get container
        public StorageContainer GetStorageContainer()
        {
            return m_StorageContainer;
        }

        //! load a file and hand it to the consumer
        public void LoadStorage(string FileName, StorageConsumer consumer)
        {
            m_FileName = FileName;
            m_Consumer = consumer;

            // Outside OK the call does nothing, and the consumer is not called.
            if (m_State == StorageState.OK)
            {
                try
                {
                    StorageContainer container = GetStorageContainer();
                    string filename = Path.Combine(container.Path, m_FileName);
                    // A missing file is not an error. The consumer is simply not given any data.
                    if (File.Exists(filename))
                    {
                        using (FileStream File = System.IO.File.Open(filename, FileMode.Open))
                        {
                            m_Consumer.LoadData(File);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Debug.GetInstance().AddText("Storage exception (load storage): " + Ex.Message);
                    // A failed load drops the device and container and returns to Wait, which
                    // starts a new device request.
                    CloseContainer();
                    m_State = StorageState.Wait;
                    m_DeviceRequested = false;
                    m_StorageDevice = null;
                }
            }
        }

        //! save the consumer's data to a file
        public void SaveStorage(string FileName, StorageConsumer consumer)
        {
            if (m_State == StorageState.OK)
            {
                try
                {
                    StorageContainer container = GetStorageContainer();
                    string filename = Path.Combine(container.Path, FileName);

                    // File.Create replaces any existing file of the same name.
                    using (FileStream file = File.Create(filename))
                    {
                        consumer.SaveData(file);
                    }
                }
                catch (Exception Ex)
                {
                    Debug.GetInstance().AddText("Storage exception (save storage): " + Ex.Message);
                    // A failed save resets to Wait and the data is not written. Callers need to
                    // check State before they rely on the save.
                    CloseContainer();
                    m_State = StorageState.Wait;
                    m_DeviceRequested = false;
                    m_StorageDevice = null;
                }
            }
        }
    }
}
