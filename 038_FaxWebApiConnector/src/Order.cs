using System;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Sort order parsed from a name such as "Name" or "-Name" (a leading '-' sorts descending);
    /// an empty or unknown name gives the default key.
    /// </summary>
    public abstract class Order<TOrderBy> where TOrderBy : struct
    {
        protected Order(string name, TOrderBy defaultBy)
        {
            By = defaultBy;
            Ascending = true;
            name = (name ?? "").Trim();
            if (name.StartsWith("-"))
            {
                Ascending = false;
                name = name.Substring(1);
            }
            TOrderBy by;
            if (Enum.TryParse(name, true, out by))
            {
                By = by;
            }
        }

        public TOrderBy By { get; private set; }

        public bool Ascending { get; private set; }
    }
}
