/*
 * Maps the mini game's event identifiers to long values in one static dictionary, which callers
 * read and may change through Events.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExclusiveTicketEvent
{
    public static Dictionary<string, long> Events
    {
        get{
            // The field initializer already fills the dictionary, so this branch runs only if the
            // field becomes null, and it then hands back an empty dictionary.
            if(eventList==null)
            {
                eventList = new Dictionary<string, long>();
            }

            return eventList;
        }
    }

    private static Dictionary<string, long> eventList = new Dictionary<string, long>()
    {
        {ExclusiveConstants.MINIGAME_ID+"-TicketEvent",5},
        {ExclusiveConstants.MINIGAME_SCORE_EVENT,1},
        {ExclusiveConstants.MINIGAME_CHALLENGE,2500},
        {ExclusiveConstants.MINIGAME_CHARACTER_BONUS,1}
    };
}
