/*
 * Event visibility values and an events client that fetches all events or one by id via callbacks,
 * or increments one by steps.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2
    }

    public interface IEventsClient
    {
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        void FetchEvent(DataSource source, String eventId, Action<ResponseStatus, IEvent> callback);

        void IncrementEvent(String eventId, uint stepsToIncrement);
    }
}
