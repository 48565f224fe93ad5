/*
 * Describes page ranges of fax document handles and sends a list of them to the server to be
 * combined into one fax. Each CombineFaxInfo keeps its start and end page clamped inside
 * 1..maxPages. CombineFaxInfoList copies every entry, in list order, into an array of native
 * structures before making a single remote CombineFaxes call.
 */
using System;
using System.Collections;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// An object that holds the information required to combine a fax.
    /// </summary>
    [Serializable()]
    public class CombineFaxInfo
    {
        /// <summary>
        /// Instance data for the current object.
        /// </summary>
        private int m_docHandle;
        private int m_startPage;
        private int m_endPage;
        /// <summary>
        /// Upper bound for both page properties; it is fixed at construction and has no setter.
        /// </summary>
        private int m_maxPages; //Max pages per document handle

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="maxPages">The maximum amount of pages in the document handle</param>
        public CombineFaxInfo (int maxPages)
        {
            m_maxPages = maxPages;
            m_startPage = 1;
            // A new item covers the whole document: with maxPages 8 the range starts as 1..8.
            m_endPage = m_maxPages;
        }
        private CombineFaxInfo ()
        {
            // With no page count supplied, the range is the single page 1..1.
            m_maxPages = 1;
            m_startPage = 1;
            m_endPage = m_maxPages;
        }
        public int DocumentHandle
        {
            get
            {
                return m_docHandle;
            }
            set
            {
                m_docHandle = value;
            }
        }

        public int StartPage
        {
            get
            {
                return m_startPage;
            }
            set
            {
                // Out-of-range values are clamped into 1..maxPages instead of rejected: with
                // maxPages 10, 0 becomes 1 and 15 becomes 10. EndPage is not adjusted here, so set
                // StartPage before EndPage.
                if (value <= 0)
                    value = 1;
                if (value > m_maxPages)
                    value = m_maxPages;

                m_startPage = value;
            }
        }

        public int EndPage
        {
            get
            {
                return m_endPage;
            }
            set
            {
                // Clamped against the start page current at assignment time: with start 5 and
                // maxPages 10, 3 becomes 5 and 12 becomes 10.
                if (value < m_startPage)
                    value = m_startPage;
                if (value > m_maxPages)
                    value = m_maxPages;

                m_endPage = value;
            }
        }
    }

    public class CombineFaxInfoList : CollectionBase
    {
        public CombineFaxInfoList ()
        {
        }

        public void Add (CombineFaxInfo combineFaxInfo)
        {
            List.Add (combineFaxInfo);
        }

        public void Remove (int index)
        {
            List.RemoveAt (index);
        }

        public void Remove (CombineFaxInfo combineFaxInfo)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Matching is by reference, so an equal-valued but distinct item is not removed.
                // Only the first occurrence goes, and an absent item changes nothing.
                if (ReferenceEquals (this[i], combineFaxInfo))
                {
                    List.RemoveAt (i);
                    break;
                }
            }
        }

        public CombineFaxInfo this[int Index]
        {
            get
            {
                return (CombineFaxInfo)List[Index];
            }
            set
            {
                List[Index] = value;
            }
        }

        public bool Combine (Server server)
        {
            bool retval = false;
            // An empty list makes no remote call and reports false.
            if (List.Count < 1)
            {
                return retval;
            }

            CombineFaxInfo cfinfo;
            WelleTec.Api.Common.RFApi32.COMBINEFAXINFO[] list = new WelleTec.Api.Common.RFApi32.COMBINEFAXINFO[List.Count];

            for (int i = 0; i < List.Count; i++)
            {
                cfinfo = (CombineFaxInfo)(List[i]);
                list[i].docHandle = (uint)cfinfo.DocumentHandle;
                list[i].startpage = (ushort)cfinfo.StartPage;
                list[i].endpage = (ushort)cfinfo.EndPage;
            }
            if (server.RemoteServer.CombineFaxes (server.ConnectionInfo.CallerInfo, list, server.ConnectionInfo.ImpersonationUserID, server.ConnectionInfo.LoginUserID) != 0)
            {
                // Any nonzero result from the server counts as success.
                retval = true;
            }

            return retval;
        }
    }
}
