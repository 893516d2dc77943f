/*
 * Pairs two terminal entries as the first and second terminal. OrderTerminalModel is partial, so
 * further members may be declared in another partial declaration of the same type.
 */
using System;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class OrderTerminalsModel
    {
        public OrderTerminalModel FirstTerminal { get; set; }
        public OrderTerminalModel SecondTerminal { get; set; }
    }

    public partial class OrderTerminalModel
    {
        public Guid Guid { get; set; }
    }
}
