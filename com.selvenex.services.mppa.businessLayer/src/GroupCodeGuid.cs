/*
 * Wraps one Guid in an object.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
   public class GroupCodeGuid
    {
        public Guid Guid { get; set; }
    }
}
