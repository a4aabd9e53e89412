/*
 * Tests the account commands end to end: each test sends commands for one fresh account ID, then
 * checks the read-model rows, the activity timeline and the aggregate rebuilt from its events.
 * Some tests also check which commands are refused with DomainCommandException.
 */
using TELTATRO.CQRS.Core.Exceptions;
using TELTATRO.CRM.Core.Domain.Account.Commands;
using TELTATRO.CRM.Core.Domain.Account.Model;
using TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;
using TELTATRO.CRM.Core.Model;

namespace TELTATRO.CRM.Core.Tests;

public class AccountTests
{
    /// <summary>
    /// xUnit makes a new class instance for every test, so each test gets its own _crm and ID and
    /// shares no stored rows.
    /// </summary>
    private readonly Crm _crm = new();
    private readonly Guid _id = Guid.NewGuid();

    /// <summary>
    /// Sends the same fields each time; primary is optional so that tests can create the account
    /// with or without a primary contact.
    /// </summary>
    private Task Create(Contact? primary = null) => _crm.Send(new CreateNewOrganizationAccountWithContact
    {
        AggregateID = _id, AccountStatus = AccountStatus.Lead, AccountUrgency = AccountUrgency.Warm,
        Group = "SMB", OrgCode = "EXA", OrgName = "Example Inc", PrimaryContact = primary
    });

    [Fact]
    public async Task CreateWithPrimaryContact_WritesAccountContactAndTimeline()
    {
        var contactID = Guid.NewGuid();
        await Create(new Contact { _id = contactID, FirstName = "Ada", LastName = "Lovelace", Title = "CTO" });

        var account = await _crm.Row<OrganizationAccount>(_id);
        Assert.Equal(("Example Inc", "Lead", "Warm", "SMB"), (account!.OrgName, account.AccountStatus, account.AccountUrgency, account.Group));
        Assert.Equal(contactID, account.AccountLinkedContacts!.PrimaryContactID);
        var contact = await _crm.Row<Contact>(contactID);
        // The primary contact was given no email, yet its row holds an empty string, and its
        // status reads Contact.
        Assert.Equal(("Ada", "", "Contact"), (contact!.FirstName, contact.Email, contact.ContactStatus));
        // Ordering by EventType puts CompanyCreated before ContactAdded, because "Com" sorts
        // before "Con".
        Assert.Equal(["Company created: EXA — Example Inc", "Contact added: Ada Lovelace"],
            (await _crm.Rows<ActivityEvent>()).OrderBy(a => a.EventType).Select(a => a.Summary));
        // The account rebuilt from its events reports the organisation name as its FriendlyID.
        Assert.Equal("Example Inc", (await _crm.Load<Account>(_id)).FriendlyID);
    }

    [Fact]
    public async Task CreateWithoutContact_WritesNoContact()
    {
        await Create();

        Assert.Null((await _crm.Row<OrganizationAccount>(_id))!.AccountLinkedContacts);
        Assert.Empty(await _crm.Rows<Contact>());
        Assert.Equal("CompanyCreated", Assert.Single(await _crm.Rows<ActivityEvent>()).EventType);
    }

    [Fact]
    public async Task UpdateDetails_NullKeepsStoredValue()
    {
        await Create();
        await _crm.Send(new UpdateAccountDetails { AggregateID = _id, City = "Leeds", IndustryVertical = "Retail", OrgName = "Example Ltd" });
        // City = null leaves "Leeds" in place, State is added, and OrgName and IndustryVertical
        // are kept from the first update.
        await _crm.Send(new UpdateAccountDetails { AggregateID = _id, City = null, State = "Yorkshire" });

        var row = await _crm.Row<OrganizationAccount>(_id);
        Assert.Equal(("Leeds", "Yorkshire", "Retail", "Example Ltd"), (row!.City, row.State, row.IndustryVertical, row.OrgName));
        var account = await _crm.Load<Account>(_id);
        // The aggregate replayed from the stored events agrees with the row on both fields.
        Assert.Equal(("Leeds", "Yorkshire"), (account.City, account.State));
    }

    [Fact]
    public async Task QualifyLead_AssignCampaign_SetNotes()
    {
        await Create();
        await _crm.Send(new QualifyLead { AggregateID = _id, WorkstreamScore = 7 });
        // This second QualifyLead omits WorkstreamScore, so the 7 set by the first one survives.
        await _crm.Send(new QualifyLead { AggregateID = _id, B380Score = 40, Recommendation = Recommendation.Maybe });
        await _crm.Send(new AssignCampaign { AggregateID = _id, CampaignCode = "Q3" });
        await _crm.Send(new SetLeadNotes { AggregateID = _id, LeadNotes = "Call back" });

        var row = await _crm.Row<OrganizationAccount>(_id);
        Assert.Equal(((byte?)7, (byte?)40, "Maybe", "Q3", "Call back"),
            (row!.WorkstreamScore, row.B380Score, row.Recommendation, row.CampaignCode, row.LeadNotes));
        // A QualifyLead that sets no field is refused.
        await _crm.Refused<DomainCommandException>(new QualifyLead { AggregateID = _id });
    }

    [Fact]
    public async Task Reclassify_MergesWithCurrentAndRefusesNothing()
    {
        await Create();
        // The padded Group "  Enterprise " is stored trimmed, and the whitespace-only Group in the
        // next command leaves it unchanged while AccountUrgency moves to Hot.
        await _crm.Send(new ReclassifyAccount { AggregateID = _id, AccountStatus = AccountStatus.Customer, Group = "  Enterprise " });
        await _crm.Send(new ReclassifyAccount { AggregateID = _id, Group = "   ", AccountUrgency = AccountUrgency.Hot });

        var row = await _crm.Row<OrganizationAccount>(_id);
        Assert.Equal(("Customer", "Hot", "Enterprise"), (row!.AccountStatus, row.AccountUrgency, row.Group));
        // A command whose only field is a whitespace Group would change nothing, and it is
        // refused.
        await _crm.Refused<DomainCommandException>(new ReclassifyAccount { AggregateID = _id, Group = " " });
    }

    [Fact]
    public async Task LinkContacts_NullKeepsLinkAndNothingIsRefused()
    {
        Guid primary = Guid.NewGuid(), billing = Guid.NewGuid(), technical = Guid.NewGuid();
        await Create();
        await _crm.Send(new LinkAccountContacts { AggregateID = _id, PrimaryContactID = primary, BillingContactID = billing });
        // Only the technical contact is set here; the primary and billing links from the first
        // command stay.
        await _crm.Send(new LinkAccountContacts { AggregateID = _id, TechnicalPrimaryContactID = technical });

        var links = (await _crm.Row<OrganizationAccount>(_id))!.AccountLinkedContacts!;
        Assert.Equal((primary, billing, technical), (links.PrimaryContactID, links.BillingContactID, links.TechnicalPrimaryContactID));
        var account = await _crm.Load<Account>(_id);
        Assert.Equal((primary, billing, technical), (account.PrimaryContactID, account.BillingContactID, account.TechnicalPrimaryContactID));
        // A link command with no contact IDs is refused.
        await _crm.Refused<DomainCommandException>(new LinkAccountContacts { AggregateID = _id });
    }

    [Fact]
    public async Task Contacts_AddUpdateArchive()
    {
        var contactID = Guid.NewGuid();
        await Create();
        await _crm.Send(new AddContact { AggregateID = _id, ContactID = contactID, FirstName = "Grace", Email = "g@example.com", IsDecisionMaker = true });
        // IsDecisionMaker = true stores the status as "DecisionMaker".
        Assert.Equal("DecisionMaker", (await _crm.Row<Contact>(contactID))!.ContactStatus);

        await _crm.Send(new UpdateContact { AggregateID = _id, ContactID = contactID, LastName = "Hopper", Email = null });
        var contact = await _crm.Row<Contact>(contactID);
        Assert.Equal(("Grace", "Hopper", "g@example.com", "Contact"), (contact!.FirstName, contact.LastName, contact.Email, contact.ContactStatus));

        await _crm.Send(new ArchiveContact { AggregateID = _id, ContactID = contactID });
        // Archiving sets IsArchived on the contact's row, and the row can still be read by its ID.
        Assert.True((await _crm.Row<Contact>(contactID))!.IsArchived);
    }
}
