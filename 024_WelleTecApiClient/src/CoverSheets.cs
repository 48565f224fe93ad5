/*
 * Builds the collection of cover sheet files available to the impersonated user's group, one
 * CoverFile per filename pair returned by the server.
 */
using System;
using System.Collections;
using WelleTec.Api.Common;
using WelleTec.Tools;
using static WelleTec.Api.Common.RFApi32;

//-------------------------------------------------------------------------
//
// CoverSheets
//
// Class for accessing many cover sheets
//
//-------------------------------------------------------------------------

namespace WelleTec.Api.Client
{
    public class CoverSheets:RemoteFiles
    {
        public override Type GetContentType()
        {
            return typeof(CoverFile);
        }
        internal CoverSheets(Server serverConnection, object parent)
            :base(serverConnection,parent,LogicalDirectory.FCS)
        {
            // The server returns a flat list in pairs: a server filename followed by its short
            // name.
            ArrayList arCovers = m_server.RemoteServer.GetCoverSheetList(m_server.ConnectionInfo.CallerInfo, (uint)m_server.ConnectionInfo.ImpersonationUser.GroupID);
            for(int iCover = 0; iCover<arCovers.Count;iCover++)
            {
                string strServerFilename = (string)arCovers[iCover];
                // The pre-increment consumes the second item of the pair, so together with the
                // loop increment each pass advances by two.
                string strLocalFilename = (string)arCovers[++iCover];
                    CoverFile c = new CoverFile(this.Server, this, strServerFilename, LogicalDirectory.FCS);
                    c.RemoteNameExtension = strServerFilename;
                    c.Key = null;
                    c.RemoteShortNameExtension = strLocalFilename;
                    this.Add(c);
            }
        }
    }
}
