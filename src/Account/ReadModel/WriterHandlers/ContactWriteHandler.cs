/*
 * Keeps each tenant's contact read model in step with account events. Every Apply gets the
 * tenant's repository from the cache, then creates, replaces, patches or flags a Contact. Creation
 * events build a whole record and turn null strings into empty ones. Update and archive events
 * load the stored row, change only some fields, and ignore contacts the store does not hold.
 */
using TELTATRO.CQRS.Core.ReadModel;
using TELTATRO.CRM.Core.Domain.Account.Events;
using TELTATRO.CRM.Core.Model;
using TELTATRO.Data.Core.Repositories;

namespace TELTATRO.CRM.Core.Domain.Account.ReadModel.WriterHandlers
{
    public class ContactWriteHandler : 
        ISubscribeToAsync<PrimaryContactCreated>,
        ISubscribeToAsync<ContactAdded>,
        ISubscribeToAsync<ContactUpdated>,
        ISubscribeToAsync<ContactArchived>
    {
        /// <summary>
        /// Gives out one repository for each tenant code. Every Apply asks for it again rather than
        /// keeping one.
        /// </summary>
        private readonly IEntityRepositoryCache<Contact, Guid> _repositoryCacheContact;

        public ContactWriteHandler(IEntityRepositoryCache<Contact, Guid> repositoryCacheContact)
        {
            _repositoryCacheContact = repositoryCacheContact;
        }

        public async Task Apply(PrimaryContactCreated e, string tenantCode)
        {
            // A creation event without a contact payload writes nothing.
            if (e.Contact == null) return;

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

            // When the ID already exists, the newly built contact is passed to Update. Its status
            // therefore goes back to Contact, and DateCreated takes this event's time.
            var existing = await repository.GetByID(contact._id);
            if (existing == null) await repository.Create(contact);
            else await repository.Update(contact);
        }

        public async Task Apply(ContactAdded e, string tenantCode)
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

            await repository.Upsert(contact);
        }

        public async Task Apply(ContactUpdated e, string tenantCode)
        {
            var repository = await _repositoryCacheContact.GetRepositoryForTenant(tenantCode);
            var contact = await repository.GetByID(e.ContactID);
            // An update for an unknown ContactID is dropped rather than creating a record.
            if (contact == null) return;

            // A null field keeps the stored value; for example, a null Email leaves the stored
            // address as it was. An empty string does overwrite the value. OrgCode and OrgName are
            // never changed here.
            contact.FirstName = e.FirstName ?? contact.FirstName;
            contact.LastName = e.LastName ?? contact.LastName;
            contact.Title = e.Title ?? contact.Title;
            contact.Email = e.Email ?? contact.Email;
            contact.MobilePhone = e.MobilePhone ?? contact.MobilePhone;
            contact.OfficePhone = e.OfficePhone ?? contact.OfficePhone;
            // Unlike the fields above, status is always recomputed from the event. An update with
            // IsDecisionMaker false therefore turns a DecisionMaker back into Contact.
            contact.ContactStatus = e.IsDecisionMaker ? "DecisionMaker" : "Contact";
            contact.DateUpdated = e.Created;
            contact.UpdatedBy = e.CreatedBy;

            await repository.Update(contact);
        }

        public async Task Apply(ContactArchived e, string tenantCode)
        {
            var repository = await _repositoryCacheContact.GetRepositoryForTenant(tenantCode);
            var contact = await repository.GetByID(e.ContactID);
            // Archiving an unknown ContactID does nothing.
            if (contact == null) return;

            // Archiving only sets a flag and the audit fields; the record stays in the store.
            contact.IsArchived = true;
            contact.DateUpdated = e.Created;
            contact.UpdatedBy = e.CreatedBy;

            await repository.Update(contact);
        }
    }
}
