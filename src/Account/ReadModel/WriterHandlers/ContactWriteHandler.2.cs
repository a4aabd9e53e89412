using System;
using System.Threading.Tasks;
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.Account.ReadModel.WriterHandlers
{
    /// <summary>
    /// Holds logic for projecting the state of the Account aggregate into the Contact table of our read model
    /// </summary>
    public class ContactWriteHandler :
        ISubscribeToAsync<PrimaryContactCreated>,
        ISubscribeToAsync<ContactAdded>,
        ISubscribeToAsync<ContactUpdated>,
        ISubscribeToAsync<ContactArchived>
    {
        /// <summary>
        /// Contacts are held in per-tenant tables, resolved from the tenant code on each event.
        /// </summary>
        private readonly IEntityRepositoryCache<Contact, Guid> _repositoryCacheContact;

        public ContactWriteHandler(IEntityRepositoryCache<Contact, Guid> repositoryCacheContact)
        {
            _repositoryCacheContact = repositoryCacheContact;
        }

        /// <summary>
        /// Provides a projection of event-data just before the entity is persisted to database (used for creation of read-model entity)
        /// </summary>
        public async Task Apply(PrimaryContactCreated e, String tenantCode)
        {
            // An event with no contact data projects nothing.
            if (e.Contact == null)
                return;

            var repository = await _repositoryCacheContact.GetRepositoryForTenant(tenantCode);

            var contact = new Contact
            {
                _id = e.Contact._id != Guid.Empty ? e.Contact._id : Guid.NewGuid(),
                FirstName = e.Contact.FirstName ?? "",
                LastName = e.Contact.LastName ?? "",
                Title = e.Contact.Title ?? "",
                Email = e.Contact.Email ?? "",
                MobilePhone = e.Contact.MobilePhone ?? "",
                OfficePhone = e.Contact.OfficePhone ?? "",
                OrgCode = e.Contact.OrgCode ?? "",
                OrgName = e.Contact.OrgName,
                ContactStatus = "Contact",
                DateCreated = e.Created,
                DateUpdated = e.Created,
                UpdatedBy = e.CreatedBy
            };

            // An existing row is fully overwritten, which also resets DateCreated and clears
            // IsArchived if set.
            if (await repository.GetByID(contact._id) == null)
                await repository.Create(contact);
            else
                await repository.Update(contact);
        }

        /// <summary>
        /// Provides a projection of event-data just before the entity is persisted to database - for adding a new contact
        /// </summary>
        public async Task Apply(ContactAdded e, String tenantCode)
        {
            var repository = await _repositoryCacheContact.GetRepositoryForTenant(tenantCode);

            var contact = new Contact
            {
                _id = e.ContactID,
                FirstName = e.FirstName ?? "",
                LastName = e.LastName ?? "",
                Title = e.Title ?? "",
                Email = e.Email ?? "",
                MobilePhone = e.MobilePhone ?? "",
                OfficePhone = e.OfficePhone ?? "",
                OrgCode = e.OrgCode ?? "",
                OrgName = e.OrgName,
                ContactStatus = e.IsDecisionMaker ? "DecisionMaker" : "Contact",
                DateCreated = e.Created,
                DateUpdated = e.Created,
                UpdatedBy = e.CreatedBy
            };

            // Upsert overwrites any existing row with the same ID, including its archived flag and
            // creation date.
            await repository.Upsert(contact);
        }

        /// <summary>
        /// Provides a projection of event-data just before the entity is persisted to database - for updating an existing contact
        /// </summary>
        public async Task Apply(ContactUpdated e, String tenantCode)
        {
            var repository = await _repositoryCacheContact.GetRepositoryForTenant(tenantCode);
            var contact = await repository.GetByID(e.ContactID);

            // Updates for unknown contacts are ignored rather than creating a partial row.
            if (contact == null)
                return;

            // Only update non-null values (preserve existing values if update is partial)
            contact.FirstName = e.FirstName ?? contact.FirstName;
            // Null leaves the field as it is, so a field can never be cleared to null this way; an
            // empty string does clear it.
            contact.LastName = e.LastName ?? contact.LastName;
            contact.Title = e.Title ?? contact.Title;
            contact.Email = e.Email ?? contact.Email;
            contact.MobilePhone = e.MobilePhone ?? contact.MobilePhone;
            contact.OfficePhone = e.OfficePhone ?? contact.OfficePhone;
            // Unlike the text fields, status is always rewritten, so a partial update with the
            // flag unset demotes a decision maker.
            contact.ContactStatus = e.IsDecisionMaker ? "DecisionMaker" : "Contact";
            contact.DateUpdated = e.Created;
            contact.UpdatedBy = e.CreatedBy;

            await repository.Update(contact);
        }

        /// <summary>
        /// Provides a projection of event-data just before the entity is persisted to updated on the Archived flag
        /// </summary>
        public async Task Apply(ContactArchived e, String tenantCode)
        {
            var repository = await _repositoryCacheContact.GetRepositoryForTenant(tenantCode);
            var contact = await repository.GetByID(e.ContactID);

            if (contact == null)
                return;

            // Archiving only sets the flag; the row is kept and no event here clears it again.
            contact.IsArchived = true;
            contact.DateUpdated = e.Created;
            contact.UpdatedBy = e.CreatedBy;

            await repository.Update(contact);
        }
    }
}
