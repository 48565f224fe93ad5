/*
 * Exposes one BillCodes row as typed properties, each reading or writing its column through the
 * base row helpers. The public constructor wraps an existing row, and the internal one starts an
 * empty record.
 */
namespace WelleTec.Api.Client
{
	using System;
	using System.Data;
    using WelleTec.Api.Common;

    public class BillingCode : ApiBaseRow
    {
        public BillingCode(Server ServerConnection, object Parent, DataRow BillingCodeRow)
            : base(ServerConnection, Parent, BillingCodeRow)
        {
        }


        internal BillingCode(Server ServerConnection, object Parent)
            : base(ServerConnection, Parent)
        {
        }

        /// <summary>
        /// Read and written as a plain int, with no bit meaning applied here; the value goes to the
        /// row unchanged.
        /// </summary>
        public int Flags
        {
            get
            {
                return get_intProp(WelleTec.Api.Common.Column.BillCodes.Flags);
            }
            set
            {
                set_Prop(Column.BillCodes.Flags, value);
            }
        }

        /// <summary>
        /// Each text property maps one-to-one onto its column, with no trimming or checks before
        /// the value is stored.
        /// </summary>
        public string BillInfo1
        {
            get
            {
                return get_strProp(Column.BillCodes.BillInfo1);
            }
            set
            {
                set_Prop(Column.BillCodes.BillInfo1, value);
            }
        }

        public string BillInfo2
        {
            get
            {
                return get_strProp(Column.BillCodes.BillInfo2);
            }
            set
            {
                set_Prop(Column.BillCodes.BillInfo2, value);
            }
        }

        public string Description
        {
            get
            {
                return get_strProp(Column.BillCodes.Description);
            }
            set
            {
                set_Prop(Column.BillCodes.Description, value);
            }
        }

    }
}
