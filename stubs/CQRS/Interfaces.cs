/*
 * Stand-in for the handler and subscriber interfaces of the maker's TELTATRO.CQRS.Core library,
 * which cannot be had. CommandSender.cs holds the working sender that calls them.
 */
using TELTATRO.CQRS.Core.Base;

namespace TELTATRO.CQRS.Core.CQRS
{
    /// <summary>
    /// Turns a command into events. Handle may be an iterator, so its checks run as it is enumerated.
    /// </summary>
    public interface IHandleCommand<in TCommand> where TCommand : DomainCommand
    {
        IEnumerable<DomainEvent> Handle(TCommand command);
    }

    /// <summary>
    /// Folds one event into the aggregate's state.
    /// </summary>
    public interface IApplyEvent<in TEvent> where TEvent : DomainEvent
    {
        void Apply(TEvent e);
    }

    public interface ICommandSender
    {
        /// <summary>
        /// Handles the command for the tenant and hands its events to the subscribers. See
        /// CommandSender for what cancellationToken and waitForCompletion do in the stand-in.
        /// </summary>
        Task SendCommand(DomainCommand command, string tenantCode,
            CancellationToken cancellationToken = default, bool waitForCompletion = true);
    }
}

namespace TELTATRO.CQRS.Core.ReadModel
{
    /// <summary>
    /// Projects one event type for a tenant, for example into read-model rows.
    /// </summary>
    public interface ISubscribeToAsync<in TEvent> where TEvent : DomainEvent
    {
        Task Apply(TEvent e, string tenantCode);
    }
}

namespace TELTATRO.CQRS.Core.Exceptions
{
    /// <summary>
    /// Raised by a Handle method that refuses its command.
    /// </summary>
    public class DomainCommandException(DomainCommand command, string message) : Exception(message)
    {
        public DomainCommand Command { get; } = command;
    }
}
