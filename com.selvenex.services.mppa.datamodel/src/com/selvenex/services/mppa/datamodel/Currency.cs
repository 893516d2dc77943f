/*
 * A lookup row keyed by its string Code, so each code appears once.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Currency
    {
        public string Code { get; set; }
        public string Value { get; set; }
    }
}
