/*
 * Records one card import run for a mandator, keyed by Guid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class CardImportHistory
    {
        public DateTime Date { get; set; }
        public string ErrorMessage { get; set; }
        public string FileName { get; set; }
        public Guid Guid { get; set; }
        public Guid MandatorGuid { get; set; }
        /// <summary>
        /// The four counts are stored as strings, so totals or comparisons need parsing first.
        /// </summary>
        public string NumberOfCardsImported { get; set; }
        public string NumberOfExceptions { get; set; }
        public string NumberOfExistingCards { get; set; }
        public string NumbersOfCardsUpdated { get; set; }
        public string Status { get; set; }
    }
}
