/*
 * A function row keyed by an integer Id, which mandator function links reference; IsMobileFunction
 * may be null.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Function
    {
        public string Category { get; set; }
        public string FunctionName { get; set; }
        public int Id { get; set; }
        public bool? IsMobileFunction { get; set; }
    }
}
