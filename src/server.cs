/*
 * Stores clients in a guid-keyed Hashtable locked on itself. SendMachineData forwards data to the
 * matching client and GetAllClients copies the clients out, and both drop any entry whose access
 * throws.
 */
using System;
using System.Runtime.Remoting.Messaging;

namespace NetLibrary
{
	[ Serializable ]
	public class Server : MarshalByRefObject 
	{
		private System.Collections.Hashtable hst;

		public Server() 
		{
			hst = new System.Collections.Hashtable();	
		}
			
		public void RegisterClient(Client client) 
		{
			lock (hst) 
			{
				hst.Add(client.guid, client);
			}
		}
    
		/// <summary>
		/// Remote callers return without waiting for delivery.
		/// </summary>
		[OneWay]
		public void SendMachineData(MachineData data) 
		{
			Client c;
			lock (hst) 
			{
				// Iterating a copy lets the catch remove entries from hst without invalidating the
				// enumerator.
				foreach (System.Collections.DictionaryEntry de in new System.Collections.Hashtable(hst)) 
				{
					c = ( Client ) de.Value;
					try 
					{
						if( c.guid == data.guid ){
							c.GetMachineData(data);
						}
					}
					catch 
					{
				        // leave in exception handler to prevent uncaught exception
						hst.Remove(de.Key);
					}
				}
			}
		}

		public Client[] GetAllClients() 
		{
			lock (hst) 
			{
				Client[] clients;

				clients = new Client[hst.Count];
				int i = 0;
				foreach (System.Collections.DictionaryEntry de in hst) 
				{
					try 
					{
						clients[i] = ( Client ) de.Value;
						// Reading Name probes the client. On failure its entry is removed and
						// enumeration restarts, because hst changed under the loop.
						string test = clients[i].Name;
						++i;
					}
					catch 
					{
						hst.Remove(de.Key);
						return GetAllClients(); // Restart enumeration
					}
				}
				return clients;
			}
		}
	}
}
