/*
 * Describes one setting of a card layout, which it belongs to only when CardLayoutsGuid is set.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class CardLayoutSetting
    {
        public Guid? CardLayoutsGuid { get; set; }
        public string Description { get; set; }
        public Guid Guid { get; set; }
        /// <summary>
        /// Length and Position are bytes, so each is null or between 0 and 255.
        /// </summary>
        public byte? Length { get; set; }
        public byte? Position { get; set; }

        public virtual CardLayout CardLayout { get; set; }
    }
}
