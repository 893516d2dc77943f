/*
 * Shapes notifications in three forms. NotificationModel has fixed start and end dates.
 * NotificationViewModel has nullable dates, a UserName and an IsActive flag. NotificationResponse
 * has a string Success.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class NotificationModel
    {
        public Guid Guid { get; set; }
        /// <summary>
        /// The mandator and user links are strings here, not Guids, in both models.
        /// </summary>
        public string MandatorGuid { get; set; }
        public string MessageType { get; set; }
        public string HeaderText { get; set; }
        public string MessageText { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class NotificationViewModel
    {
        [Key]
        public Guid Guid { get; set; }
        public string UserGuid { get; set; }
        public string MessageType { get; set; }
        public string MessageText { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string MandatorGuid { get; set; }
        public string HeaderText { get; set; }  
        public String UserName { get; set; }
        public bool IsActive { get; set; }
    }

    public class NotificationResponse
    {
        public string Success { get; set; }
        public string Message { get; set; }
    }
}
