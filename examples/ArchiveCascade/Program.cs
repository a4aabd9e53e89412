// Creates an account with its contacts, an opportunity, a queued action and a company-level
// commitment for one tenant on the stand-in sender, archives the account, and prints the rows
// that the library's writers and the archive cascade leave behind.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TELTATRO.CQRS.Core.CQRS;
using TELTATRO.CRM.Core.Domain.Account.Commands;
using TELTATRO.CRM.Core.Domain.Account.Model.AccountParts;
using TELTATRO.CRM.Core.Domain.ActionQueue.Commands;
using TELTATRO.CRM.Core.Domain.ActionQueue.Model.ActionQueueParts;
using TELTATRO.CRM.Core.Domain.Commitment.Commands;
using TELTATRO.CRM.Core.Domain.Opportunity.Commands;
using TELTATRO.CRM.Core.Model;

// Every command and every read below uses this one tenant code, because the event store and the
// repositories keep a separate store per tenant.
const string tenant = "demo";
// The sender scans the assembly holding OrganizationAccount for aggregates and subscribers, and
// RepositoryCache hands Print the same caches the subscribers write to.
var sender = new CommandSender(typeof(OrganizationAccount).Assembly);
// Null-valued properties are left out of the printed JSON, and enums print by their names.
var jsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Converters = { new StringEnumConverter() } };
// The IDs are made up front so that later commands can point at the account and the opportunity
// through CompanyAggregateID and OpportunityAggregateID.
Guid accountID = Guid.NewGuid(), opportunityID = Guid.NewGuid(), actionID = Guid.NewGuid(), commitmentID = Guid.NewGuid();

// Each SendCommand is awaited, and the sender runs every subscriber before it returns, so each
// later command sees the rows and events of the earlier ones.
await sender.SendCommand(new CreateNewOrganizationAccountWithContact
{
    ID = Guid.NewGuid(), AggregateID = accountID, CreatedBy = "alice",
    AccountStatus = AccountStatus.Lead, OrgCode = "EXA", OrgName = "Example Inc",
    PrimaryContact = new Contact { _id = Guid.NewGuid(), FirstName = "Ada", LastName = "Lovelace", Title = "CTO" }
}, tenant);
await sender.SendCommand(new AddContact
{
    ID = Guid.NewGuid(), AggregateID = accountID, CreatedBy = "alice",
    ContactID = Guid.NewGuid(), FirstName = "Grace", LastName = "Hopper", OrgCode = "EXA", IsDecisionMaker = true
}, tenant);
await sender.SendCommand(new CreateOpportunity
{
    ID = Guid.NewGuid(), AggregateID = opportunityID, CreatedBy = "alice",
    CompanyAggregateID = accountID, Name = "Q3 Renewal"
}, tenant);
await sender.SendCommand(new QueueAction
{
    ID = Guid.NewGuid(), AggregateID = actionID, CreatedBy = "agents:planner",
    OpportunityAggregateID = opportunityID, CompanyAggregateID = accountID,
    ActionType = ActionType.SendFollowUp, Title = "Follow up on the renewal"
}, tenant);
await sender.SendCommand(new CreateCommitment
{
    ID = Guid.NewGuid(), AggregateID = commitmentID, CreatedBy = "alice",
    CompanyAggregateID = accountID, Description = "Send the pricing sheet",
    DeadlineAt = DateTime.UtcNow.AddDays(7)
}, tenant);
// The archive is sent last so that the cascade finds the contacts, opportunity, action and
// commitment made above.
await sender.SendCommand(new ArchiveAccount
{
    ID = Guid.NewGuid(), AggregateID = accountID, CreatedBy = "alice", Reason = "Churned"
}, tenant);

await Print<OrganizationAccount>("Account");
await Print<Contact>("Contacts");
await Print<OpportunityRecord>("Opportunity");
await Print<QueuedAction>("Action");
await Print<Commitment>("Commitment");

Console.WriteLine("== Activity timeline");
// The timeline is read the same way as in Print, then sorted by DateCreated so the entries print
// in creation order.
var timeline = await (await sender.RepositoryCache<ActivityEvent>().GetRepositoryForTenant(tenant)).GetAll();
foreach (var entry in timeline.OrderBy(a => a.DateCreated))
{
    // EventType is left-aligned in 22 characters, and Detail is appended in brackets only when it
    // is not null.
    Console.WriteLine($"{entry.EventType,-22} {entry.Summary}{(entry.Detail is null ? "" : $" [{entry.Detail}]")}");
}

// Prints every row of type T stored for the tenant, each as indented JSON.
async Task Print<T>(string title)
{
    Console.WriteLine($"== {title}");
    foreach (var row in await (await sender.RepositoryCache<T>().GetRepositoryForTenant(tenant)).GetAll())
    {
        Console.WriteLine(JsonConvert.SerializeObject(row, Formatting.Indented, jsonSettings));
    }
}
