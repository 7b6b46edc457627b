/*
 * Declares the record that the parameters form offers as declarations, and the repository the view
 * model queries for those dated within StartDate–EndDate.
 */
using System;
using System.Collections.Generic;

namespace Sage.PL.JPK.ApplicationLayer.Domain.DeclarationData
{
    public class Declaration
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime Date { get; set; }
    }

    public interface IDeclarationRepository
    {
        /// <summary>The declarations dated within the period.</summary>
        IEnumerable<Declaration> GetDeclarations(DateTime from, DateTime to);
    }
}
