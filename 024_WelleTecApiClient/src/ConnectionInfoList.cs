/*
 * Keeps ConnectionInfo objects in insertion order, with typed add, remove and indexer access.
 */
using System;
using System.Collections;

namespace WelleTec.Api.Client
{
    [Serializable()]
    public class ConnectionInfoList : CollectionBase
    {
        public ConnectionInfoList ()
        {
        }

        public void Add (ConnectionInfo connectionInfo)
        {
            List.Add (connectionInfo);
        }

        public void Remove (int index)
        {
            List.RemoveAt (index);
        }

        public void Remove (ConnectionInfo connectionInfo)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Matching uses the serialized ToString text, so a distinct object counts as the
                // same when every serialized member, instance GUID included, matches. Only the
                // first such entry is removed.
                if (this[i].ToString () == connectionInfo.ToString ())
                {
                    List.RemoveAt (i);
                    break;
                }
            }
        }

        public ConnectionInfo this[int Index]
        {
            get
            {
                return (ConnectionInfo)List[Index];
            }
            set
            {
                List[Index] = value;
            }
        }
    }
}
