#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    //Model to contain Function Mandator Field
    public class FunctionMandatorModel
    {
        /// <summary>
        /// At most 6 characters. Any text with '&lt;' followed later by '&gt;' fails validation,
        /// while null passes both checks.
        /// </summary>
        string name;
        /// <summary>
        /// Guid is a value type, so a missing guid binds as Guid.Empty and not as null.
        /// </summary>
        Guid mandator_GUID;
        bool isSelected;

        //Mandator's name
        [MaxLength(6, ErrorMessage = "Code is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Name { get { return this.name; } set { this.name = value; } }

        //Mandator's guid
        public Guid MandatorGuid { get { return this.mandator_GUID; } set { this.mandator_GUID = value; } }

        //Mandator's is_selected
        public bool IsSelected { get { return this.isSelected; } set { this.isSelected = value; } }
        
    }

    //Model to contains function mandator field list
    public class FunctionMandatorListModel
    {
        /// <summary>
        /// This is null unless set, so readers must handle a missing list.
        /// </summary>
        List<FunctionMandatorModel> functions;

        //Function mandator field list
        public List<FunctionMandatorModel> Functions { get { return this.functions; } set { this.functions = value; } }
    }
}
