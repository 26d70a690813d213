// Stand-in for the Hotel Retail library's message bus to Galileo Desktop (another program, not here): it records
// the messages sent and passes the messages that Galileo Desktop sends to their handlers.
using System;
using System.Collections.Generic;
using Fenvato.Core.Plugin.Domain;
using Fenvato.Core.Services;

namespace Fenvato.MessageExchange
{
    public class MessageBus
    {
        private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

        public List<object> Sent { get; } = new List<object>();

        public void Notify<T>(T message) => Sent.Add(message);

        public void Subscribe<T>(Action<T> handler)
        {
            if (!handlers.TryGetValue(typeof(T), out var list)) handlers[typeof(T)] = list = new List<Delegate>();
            list.Add(handler);
        }

        /// <summary>A message from Galileo Desktop arrives: the handlers of its type get it.</summary>
        public void Receive<T>(T message)
        {
            if (handlers.TryGetValue(typeof(T), out var list)) list.ForEach(handler => ((Action<T>)handler)(message));
        }
    }

    public static class TcpSocketMessageBusFactory
    {
        private static readonly Dictionary<(MessageBusHost, MessageBusHost), MessageBus> buses = new Dictionary<(MessageBusHost, MessageBusHost), MessageBus>();

        public static MessageBus GetInstance(MessageBusHost local, MessageBusHost remote, ILoggingService loggingService)
        {
            if (!buses.TryGetValue((local, remote), out var bus))
            {
                buses[(local, remote)] = bus = new MessageBus();
                loggingService?.LogInfo($"Message bus {local} to {remote} opened");
            }
            return bus;
        }
    }
}
