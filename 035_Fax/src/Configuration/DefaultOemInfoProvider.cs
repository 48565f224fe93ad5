using System.Drawing;
using System.Runtime.InteropServices;
using Fax.Storage;

namespace Fax.Configuration
{
    /// <summary>
    ///     The default provider of OEM information.
    /// </summary>
    internal sealed class DefaultOemInfoProvider : IOemInfoProvider, IConfigurationInfoProvider<IOemInfo>
    {
        /// <summary>
        ///     Gets information about this project's OEM. You should throw if the information is unavailable.
        /// </summary>
        public IOemInfo Info
        {
            get { return info; }
        }

        /// <summary>
        ///     Gets information about this project's OEM. This property does not throw and can be used very freely.
        /// </summary>
        public IOemInfo SafeInfo
        {
            get { return info; }
        }

        /// <summary>
        ///     Gets whether the underlying information has already been obtained.
        /// </summary>
        public bool AlreadyGotInfo
        {
            // Always true because the information is built once when the provider is constructed
            // and never changes.
            get { return true; }
        }

        /// <summary>
        ///     Clears the cache, in case this instance's information is used before it is initialized enough to get it.
        /// </summary>
        public void ClearCache()
        {
            // No effect - the instance is just a pre-baked default instance.
        }

        /// <summary>
        ///     Gets the Event Log name. This property does not throw and can be used very freely.
        /// </summary>
        /// <returns>The event log name.</returns>
        public string GetSafeOemEventLogName()
        {
            return info.EventLogName;
        }

        /// <summary>
        ///     Gets the Event Source name. This property does not throw and can be used very freely.
        /// </summary>
        /// <returns>The event source name.</returns>
        public string GetSafeOemEventSourceName()
        {
            // The product name is also used as the event source name.
            return info.ProductName;
        }

        private sealed class DefaultOemInfo : IOemInfo
        {
            public DefaultOemInfo()
            {
                Icon icon;
                Bitmap image;

                try
                {
                    // A 32 by 32 logo of three overlapping circles, each half the width (16
                    // pixels) and offset by i * 16 / 3, giving 0, 5 and 10.
                    image = new Bitmap(32, 32);
                    using (var g = Graphics.FromImage(image))
                    {
                        var colors = new[] { Color.CornflowerBlue, Color.ForestGreen, Color.Firebrick };

                        for (var i = 0; i < colors.Length; ++i)
                        {
                            var w = image.Width / 2;
                            // The brushes are not disposed, so each one holds a GDI handle until
                            // the finalizer releases it.
                            g.FillEllipse(new SolidBrush(colors[i]), i * w / colors.Length, i * w / colors.Length, w, w);
                        }
                    }
                    // GetHicon makes a native icon handle that Icon.FromHandle does not take
                    // ownership of, so it is never destroyed here.
                    icon = Icon.FromHandle(image.GetHicon());
                }
                catch (ExternalException)
                {
                    icon = null;
                    image = null;
                }

                ServiceIcon = new SerializableIcon { Data = icon };
                SmallLogo = new SerializableBitmap { Data = image };
            }

            #region IOemInfo Members

            public string Copyright
            {
                get { return "© 2010 by AlraVia Corporation. All rights reserved."; }
            }

            public string Publisher
            {
                get { return "AlraVia Corporation"; }
            }

            public string EventLogName
            {
                get { return "AlraVia"; }
            }

            public string ProductName
            {
                get { return "Unnamed Product"; }
            }

            public string ProductNameShort
            {
                get { return "Unnamed Product"; }
            }

            public string DefaultProductFolder
            {
                get { return "Unnammed Product"; }
            }

            public string DefaultProgramGroup
            {
                get { return "Unnamed Product"; }
            }

            public string KnowledgeBaseUrl
            {
                get { return "http://www.alravia.com"; }
            }

            public SerializableIcon ServiceIcon { get; private set; }

            public SerializableBitmap SmallLogo { get; private set; }

            #endregion
        }

        /// <summary>
        /// Built once per provider, so the logo and icon are drawn when the provider is created.
        /// </summary>
        private readonly IOemInfo info = new DefaultOemInfo();
    }
}
