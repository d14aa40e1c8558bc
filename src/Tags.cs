/*
 * Holds a character's tags as one flag set. Add and remove combine all the flags they are given;
 * HasAny needs one of them present, HasAll needs every one.
 */
using System.Linq;
using UnityEngine;

public class Tags : MonoBehaviour
{
    public Tag Value;

    public void AddTags(params Tag[] tags) => Value |= tags.Aggregate(Tag.None, (all, tag) => all | tag);
    public void RemoveTags(params Tag[] tags) => Value &= ~tags.Aggregate(Tag.None, (all, tag) => all | tag);
    public bool HasAny(params Tag[] tags) => tags.Any(tag => (Value & tag) != 0);
    public bool HasAll(params Tag[] tags) => tags.All(tag => (Value & tag) == tag);
}
