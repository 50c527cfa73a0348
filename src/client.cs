/*
 * Registers itself with a Server by guid on construction. The server then calls GetMachineData to
 * pass MachineData to subscribers of RecieveMachineData.
 */
using System;

namespace NetLibrary
{
    public delegate void RecieveMachineDataHandler(MachineData data);

    [Serializable]
    public class Client : MarshalByRefObject 
    {
        public Server server;

        private RecieveMachineDataHandler RecieveMachineDataInternal;
        /// <summary>
        /// Both accessors lock this instance, so concurrent subscriptions don't overwrite each
        /// other.
        /// </summary>
        public event RecieveMachineDataHandler RecieveMachineData {
            add {
                lock(this){RecieveMachineDataInternal += value;}
            }
            remove {
                lock(this){RecieveMachineDataInternal -= value;}
            }
        }

        public string Name;
        public Guid guid;
        public DeadTime TTL;

        public Client(Server server, string sName, DeadTime TTL, Guid guid)
        {
            this.server = server;
            this.Name = sName;
            this.TTL = TTL;
            this.guid = guid;
            // Hashtable.Add throws if another client has already registered this guid.
            server.RegisterClient(this);
        }

        public void GetMachineData(MachineData data)
        {
            // The local copy stops a handler that another thread removes between the check and the
            // call from turning into null.
            RecieveMachineDataHandler handler = RecieveMachineDataInternal;
            if(handler != null)
            {
                handler(data);
            }
        }

        public override string ToString()
        {
            return Name;
        }

    }
}
