using System;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Common.Receiver
{
    /// <summary>
    /// Plain holder with no checks of its own. WelleTecAdapter.ValidateParams requires the file
    /// path to exist, the page count to be positive and the receiving number to be non-blank.
    /// </summary>
    public class P2PReceiptionData
    {
        private string _receivedFilePath;
        private short _noOfPages;
        private string _remoteId;
        private string _receiverPstnNumber;
        /// <summary>
        /// Stored in the receive record as half-seconds.
        /// </summary>
        private TimeSpan _transmissionDuration;
        private string _msgFromTransport;
        private string _fileName;

        public string ReceivedFilePath
        {
            get { return _receivedFilePath; }
            set { _receivedFilePath = value; }
        }

        public short NoOfPages
        {
            get { return _noOfPages; }
            set { _noOfPages = value; }
        }

        public string RemoteId
        {
            get { return _remoteId; }
            set { _remoteId = value; }
        }

        public string ReceiverPstnNumber
        {
            get { return _receiverPstnNumber; }
            set { _receiverPstnNumber = value; }
        }

        public TimeSpan TransmissionDuration
        {
            get { return _transmissionDuration; }
            set { _transmissionDuration = value; }
        }

        public string MsgFromTransport
        {
            get { return _msgFromTransport; }
            set { _msgFromTransport = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
    }
}
