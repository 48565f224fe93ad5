namespace Outlook2010AddIn {
    using System;

    using Outlook = Microsoft.Office.Interop.Outlook;

	/// <summary>
    /// Wrapper around the Outlook inspector to support event handling
    /// </summary>
    
    internal class OutlookInspector
    {

        public Microsoft.Office.Interop.Outlook.Inspector mWindow;
        
        private Microsoft.Office.Interop.Outlook.MailItem MMailItem;
        
        public event System.EventHandler Close;

        /// <summary>
        /// Wraps an inspector showing a mail item: marks its fax state when it is saved or sent, and raises Close
        /// when the inspector closes.
        /// </summary>
        public OutlookInspector(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            this.mWindow = inspector;
            // Only mail items are supported; any other item type makes this cast throw.
            this.MMailItem = (Outlook.MailItem)inspector.CurrentItem;
            this.MMailItem.Write += this.ItemWrite;
            ((Outlook.ItemEvents_10_Event)this.MMailItem).Send += this.SendFax;
            this.mWindow.PageChange += MWindowPageChange;
            ((Outlook.InspectorEvents_10_Event)this.mWindow).Close += this.WindowClose;
        }

        private void WindowClose()
        {
            this.MMailItem.Write -= this.ItemWrite;
            ((Outlook.ItemEvents_10_Event)this.MMailItem).Send -= this.SendFax;
            this.mWindow.PageChange -= MWindowPageChange;
            ((Outlook.InspectorEvents_10_Event)this.mWindow).Close -= this.WindowClose;
            if (this.Close != null)
                this.Close(this, System.EventArgs.Empty);
        }
        
        private void ItemWrite(ref bool cancel)
        {
            // Only these two message classes track RFState; other mail is saved unchanged.
            if (((MMailItem.MessageClass == "IPM.Note.WelleTec.Adv")
                        || (MMailItem.MessageClass == "IPM.Note.WelleTec.Smtp")))
            {
                if ((MMailItem.UserProperties["RFState"] != null))
                {
                    // An RF_SENT state is kept, so saving after sending does not return the item
                    // to draft.
                    if (!MMailItem.UserProperties["RFState"].Value.ToString().Equals("RF_SENT"))
                    {
                        MMailItem.UserProperties["RFState"].Value = "RF_SAVEDASDRAFT";
                    }
                }
                else
                {
                    // The first save creates the property as text.
                    MMailItem.UserProperties.Add("RFState", Outlook.OlUserPropertyType.olText).Value = "RF_SAVEDASDRAFT";
                }
            }
        }
        
        private static void MWindowPageChange(ref string activePageName)
        {
        }
        
        private void SendFax(ref bool cancel)
        {
            // The PDF password is replaced in place by its encoded form before the item leaves.
            if (MMailItem.UserProperties["RFSecureDocsEnabled"].Value.ToString().Equals("1"))
            {
                if (MMailItem.UserProperties["RFSDCreatePDF"].Value.ToString().Equals("1"))
                {
                    string passwordToEncode = MMailItem.UserProperties["RFSDPDFPassword"].Value.ToString();
                    MMailItem.UserProperties["RFSDPDFPassword"].Value = EncodePasswordForGateway(passwordToEncode);
                }
            }
            // Set last, so the save after sending keeps RF_SENT.
            MMailItem.UserProperties["RFState"].Value = "RF_SENT";
        }

        private static string EncodePasswordForGateway(string passwordToEncode)
        {
            // 23 words, each printed as at least four hex digits, so the result is at least 92
            // characters long.
            UInt32[] ltPackage = new UInt32[23];
            int i;
            int skipCount = 0;
            UInt32 xorKey;
            string returnValue = String.Empty;

            // Transfer the chars of the passwordToEncode to a char array for processing
            var charArray = new char[128];
            // The array created above is replaced here, so its size of 128 has no effect.
            charArray = passwordToEncode.ToCharArray();

            DateTime origin = new System.DateTime(1970, 1, 1);

            // This is an arbitrary key. Used to encrypt the result.
            xorKey = 0x5300;

            // Populate the package with date/time data
            for (i = 0; i < ltPackage.Length; i++)
            {
                // Filler words come from the current time, so the same password can encode
                // differently on each call.
                TimeSpan diff = DateTime.Now.Subtract(origin);
                ltPackage[i] = (ushort)(diff.TotalSeconds);
            }

            // Array position 22 is supposed to hold the unencrypted string length
            ltPackage[22] = (UInt32)(charArray.Length);

            // Only the low byte of each char reaches the output. Example: 'A' (0x41) becomes 0x14,
            // is combined with the key to give 0x5314, and XOR with 0xFCCF gives 0xAFDB.
            for (skipCount = 0; skipCount < passwordToEncode.Length; skipCount++)
            {
                // Change the bit pattern: reverse nybles
                ltPackage[skipCount] = (UInt32)(xorKey |
                    ((((charArray[skipCount] & 0x0F) << 4) |
                      ((charArray[skipCount] & 0xF0) >> 4))));

                // Increment the key
                xorKey += 0x100;

                // Flip bits with a fixed mask
                ltPackage[skipCount] = (UInt32)(ltPackage[skipCount] ^ (UInt32)0x0000FCCF);
            }

            // Encrypt the dummy data using the XOR output from above
            for (; skipCount < ltPackage.Length; skipCount++)
            {
                // The key keeps rising from where the password loop stopped, so the filler depends
                // on the password length.
                ltPackage[skipCount] = (UInt32)(ltPackage[skipCount] ^ xorKey);

                // Increment the key
                xorKey += 0x100;

            }

            for (i = 0; i < ltPackage.Length; i++)
            {
                string hex = string.Format("{0:X4}", ltPackage[i]);

                returnValue += hex;
            }


            return returnValue;
        }

		public class InvalidateEventArgs : System.EventArgs
		{
			private readonly string mControlId;

			public InvalidateEventArgs(string controlId)
			{
				mControlId = controlId;
			}

			public string ControlId
			{
				get
				{
					return mControlId;
				}
			}
		}

        internal Microsoft.Office.Interop.Outlook.Inspector Window
        {
            get
            {
                return this.mWindow;
            }
        }
    }
}
