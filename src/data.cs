/*
 * These are plain value holders. MachineData carries a machine's name, dead flag, guid and
 * DeadTime, and the server delivers it only to the client whose guid matches.
 */
using System;

namespace NetLibrary
{
    [Serializable]
    public class MachineData : MarshalByRefObject
    {
        public string Name;
        public Boolean isDead;
        public Guid guid;
        public DeadTime TTL;

        public MachineData(string sName, Boolean dead, Guid guid, DeadTime TTL)
        {
            Name = sName;
            isDead = dead;
            this.guid = guid;
            this.TTL = TTL;
        }
    }

    [Serializable]
    public class DeadTime : MarshalByRefObject
    {
        public int hour;
        public int minute;

        public DeadTime(int hour, int minute)
        {
            this.hour = hour;
            this.minute = minute;
        }

        public override string ToString()
        {
            // Neither field is zero-padded, so hour 9 and minute 5 give "9:5".
            return hour + ":" + minute;
        }
    }

}
