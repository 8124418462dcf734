/*
 * An Entity Framework database-first context that exposes the exception log and message tables as
 * sets and three stored procedures as typed function imports. The model comes from the mapping
 * metadata named in the ShuttleMobileEntities connection string.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Objects;

namespace ShuttleQDAL
{
    public class ShuttleMobileEntities : DbContext
    {
        /// <summary>
        /// Needs a connection string entry with exactly this name in the application's config.
        /// </summary>
        public ShuttleMobileEntities()
            : base("name=ShuttleMobileEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building a model from these classes, which
            // would only be attempted under a code-first connection string.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<ExceptionLog> ExceptionLogs { get; set; }
        public virtual DbSet<TX_Message> TX_Message { get; set; }
    
        public virtual ObjectResult<USP_Get_From_OR_To_Locations_Result> USP_Get_From_OR_To_Locations(Nullable<int> companyID)
        {
            // A null id becomes a typed parameter with no value, which sends a database null to
            // the procedure.
            var companyIDParameter = companyID.HasValue ?
                new ObjectParameter("CompanyID", companyID) :
                new ObjectParameter("CompanyID", typeof(int));
    
            // The ObjectResult reads rows as it is enumerated and can be enumerated only once.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<USP_Get_From_OR_To_Locations_Result>("USP_Get_From_OR_To_Locations", companyIDParameter);
        }
    
        public virtual ObjectResult<Get_PartyIconList_Result> Get_PartyIconList(Nullable<int> partyId)
        {
            var partyIdParameter = partyId.HasValue ?
                new ObjectParameter("PartyId", partyId) :
                new ObjectParameter("PartyId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Get_PartyIconList_Result>("Get_PartyIconList", partyIdParameter);
        }
    
        public virtual ObjectResult<USP_Mobile_Get_PaymentOptions_Result> USP_Mobile_Get_PaymentOptions(Nullable<int> companyId)
        {
            var companyIdParameter = companyId.HasValue ?
                new ObjectParameter("CompanyId", companyId) :
                new ObjectParameter("CompanyId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<USP_Mobile_Get_PaymentOptions_Result>("USP_Mobile_Get_PaymentOptions", companyIdParameter);
        }
    }
}
