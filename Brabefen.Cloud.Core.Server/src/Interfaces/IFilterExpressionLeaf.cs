using System;
using Brabefen.Cloud.Core.Server.Storage;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary> 
    /// Stores information on the query to be filtered. When building the filter, ensure at least one node has a valid name and a value object. 
    /// Then go through the tree of the query you would like to build and add child left and/or right as appropriate with the appropriate operand.
    /// 
    /// Warning if all three fields are null Storage providers will assume no additional filtering is being requested.
    /// </summary>
    [Obsolete("This interface is no longer supported")]
    public interface IFilterExpressionLeaf
    {
        /// <summary>
        /// Property that will be filtered, i.e. Card.CardId == (123) has a property name of CardId
        /// </summary>
        string PropertyName { get; set; }

        /// <summary>
        /// Value to look for while filtering to find objects, i.e. Card.CardId == (123) 123 is the value
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Uses the FilterOperand enum to determine how to filter. 
        /// If the operand is unary and there are left near children left will be used as the frist part of the unary operand, eg -, !.
        /// </summary>
        FilterOperand Operand { get; }
        
        /// <summary>
        /// Determines if the Operand is a unary.
        /// </summary>
        /// <returns>True if the operand is unary.</returns>
        bool IsUnary
        {
            // When true, only the left operand is used, for operators such as - and !.
            get;
        }
    }
}
