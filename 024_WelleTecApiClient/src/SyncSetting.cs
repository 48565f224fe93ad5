/*
 * Exposes sync scheduling settings as typed properties over a data row and loads them through a
 * table wrapper. Each SyncSetting property reads and writes one column through the base class's
 * typed getters and shared setter, keyed by a column-name constant. SyncSettings either fetches
 * only the table schema or selects the rows matching one sync id. Its indexer wraps the stored row
 * at a position in a SyncSetting.
 */
using System;
using System.Data;
using WelleTec.Api.Common;
namespace WelleTec.Api.Client
{
    #pragma warning disable 618
    public class SyncSetting : ApiBaseRow
    {
        /// <summary>
        /// Wraps an existing DataRow, such as one taken from a SyncSettings table.
        /// </summary>
        public SyncSetting(Server serverConnection, Object parent, DataRow row) : base(serverConnection, parent, row) {}
        /// <summary>
        /// Builds a setting without a DataRow; the row is left to the base class.
        /// </summary>
        public SyncSetting(Server serverConnection, Object parent) : base(serverConnection, parent) { }

        public Guid SyncId
        {
            get { return get_guidProp(Column.SyncSetting.SyncId); }
            set { set_Prop(Column.SyncSetting.SyncId, value); }
        }
        public int ScheduleCheckInterval
        {
            get { return get_intProp(Column.SyncSetting.ScheduleCheckInterval); }
            set { set_Prop(Column.SyncSetting.ScheduleCheckInterval, value); }
        }
        public int Frequency
        {
            get { return get_intProp(Column.SyncSetting.Frequency); }
            set { set_Prop(Column.SyncSetting.Frequency, value); }
        }
        public int HourlyInterval
        {
            get { return get_intProp(Column.SyncSetting.HourlyInterval); }
            set { set_Prop(Column.SyncSetting.HourlyInterval, value); }
        }
        public int DailyHour
        {
            get { return get_intProp(Column.SyncSetting.DailyHour); }
            set { set_Prop(Column.SyncSetting.DailyHour, value); }
        }
        public bool ForceAsap
        {
            get { return get_boolProp(Column.SyncSetting.ForceAsap); }
            set { set_Prop(Column.SyncSetting.ForceAsap, value); }
        }
    }
    #pragma warning restore 618

    public class SyncSettings : ApiBaseTable
    {
        /// <summary>
        /// Loads only the schema, so the table starts with no rows.
        /// </summary>
        public SyncSettings(Server serverConnection, Object parent) : base(serverConnection, parent) { GetSchema(SqlTable.SyncSettings); }
        /// <summary>
        /// The filter is the SyncId column name, then =' and the guid in its default hyphenated
        /// text, then a closing quote.
        /// </summary>
        public SyncSettings(Server serverConnection, Object parent, Guid syncId) : base(serverConnection, parent) { ExecSelect(SqlTable.SyncSettings, String.Format("{0}='{1}'", Column.SyncSetting.SyncId, syncId)); }
        public SyncSetting NewSyncSetting
        {
            get
            {
                return new SyncSetting(this.Server, this);
            }
        }
        /// <summary>
        /// Each read makes a new wrapper over the same DataRow, so two reads of one index give
        /// different objects; an out-of-range index throws from the Rows collection.
        /// </summary>
        public new SyncSetting this[int index]
        {
            get
            {
                return new SyncSetting(m_server, this, m_data.Rows[index]);
            }
        }
    }
}
