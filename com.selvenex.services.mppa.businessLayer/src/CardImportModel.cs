/*
 * Names a card import file together with two mandator Guids, MandatorGuid and SelectedMandator.
 */
using System;
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CardImportModel
    {
        public Guid MandatorGuid { get; set; }
        public string FileName { get; set; }
        public Guid SelectedMandator { get; set; }
    }
}
