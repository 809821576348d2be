/*
 * Keeps the rows for contacts as ContactObject children of this transform, creating each one on
 * first request and keying it by character name. Its sorts reorder the list either alphabetically
 * by display name or newest-message-first, and then copy the list order into sibling indices so
 * the layout matches. A button tweens the scroll rect to the top, and starting a drag cancels that
 * tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ContactsView : MonoBehaviour, IBeginDragHandler
{
    public bool doNotShowExcludedContacts = false;
    public ContactObject contactPrefab;

    [SerializeField] private ScrollRect scrollRect = null;
    [SerializeField] private Button scrollToTopButton = null;

    private List<ContactObject> _contactButtons = new List<ContactObject>();

    public List<ContactObject> contactButtons
    {
        get { return _contactButtons; }
        set { _contactButtons = value; }
    }

    public ContactObject topContact
    {
        get { return _contactButtons.Count > 0 ? _contactButtons[0] : null; }
    }

    // Use this for initialization
    void Start()
    {
        if (scrollRect != null && scrollToTopButton != null)
        {
            scrollToTopButton.onClick.AddListener(ScrollToTop);
        }
    }

    //call this to add a contact
    public ContactObject AddContact(string character)
    {
        // Excluded contacts get no row and return null. ContactDatabase must have an entry for the
        // name here, or the property access fails.
        if (doNotShowExcludedContacts && ContactDatabase.main.GetEntryByName(character).excludeFromContacts) { return null; }

        // Adding a contact twice returns the existing row instead of creating a duplicate.
        ContactObject contact = GetContactButton(character);
        if (contact != null) { return contact; }

        contact = Instantiate(contactPrefab);
        contact.transform.SetParent(transform);
        contact.transform.localScale = Vector3.one;
        contact.SetCharacterName(character);
        _contactButtons.Add(contact);

        // Only in this mode are rows re-sorted on insert; otherwise they stay in the order they
        // were added.
        if (doNotShowExcludedContacts)
        {
            SortPhysicalObjects();
        }

        return contact;
    }

    public ContactObject GetContactButton(string character)
    {
        foreach (ContactObject contactObj in _contactButtons)
        {
            if (contactObj.characterName == character) { return contactObj; }
        }
        return null;
    }

    public void UpdatePreview(string character, string text)
    {
        // The contact must already have a row; for an unknown name this is null and the next call
        // throws.
        var contact = GetContactButton(character);
        contact.UpdatePreviewText(text);
    }

    //sorts physical game objects, A-Z
    public void AlphabetizeCheck(List<ContactObject> contacts)
    {
        contacts.Sort( (x, y) =>
        {
            // Null display names sort before all others.
            if (x.GetDisplayName() == null && y.GetDisplayName() == null) return 0;
            else if (x.GetDisplayName() == null) return -1;
            else if (y.GetDisplayName() == null) return 1;
            else return x.GetDisplayName().CompareTo(y.GetDisplayName());
        });
    }

    //sorts physical game objects by date, most recent
    public void DateSortCheck(List<ContactObject> contacts)
    {
        contacts.Sort( (x, y) =>
        {
            var contX =  FlipperGameManager.main.GetControllerForCharacter(x.characterName);
            var contY = FlipperGameManager.main.GetControllerForCharacter(y.characterName);

            // A missing controller or empty log compares as equal to anything, so such rows have
            // no fixed place. The negation puts the newest first: X at 10:00 against Y at 09:00
            // gives CompareTo 1, negated to -1, so X comes first.
            if (contX == null) return 0;
            if (contY == null) return 0;
            if (contX.log.mostRecent == null) return 0;
            if (contY.log.mostRecent == null) return 0;

            return -contX.log.mostRecent.timestamp.CompareTo(contY.log.mostRecent.timestamp);
        });
    }

    public void SortPhysicalObjects()
    {
        AlphabetizeCheck(_contactButtons);

        // Sibling index equals list position, so the layout group draws rows in sorted order.
        int i = 0;
        foreach (ContactObject contact in _contactButtons)
        {
            contact.transform.SetSiblingIndex(i);
            i++;
        }
    }

    public void SortPhysicalObjectsByDate()
    {
        DateSortCheck(_contactButtons);

        int i = 0;
        foreach (ContactObject contact in _contactButtons)
        {
            contact.transform.SetSiblingIndex(i);
            i++;
        }
    }

    /// <summary>
    /// Sorts only the list; the transforms are not moved until a SortPhysicalObjects call.
    /// </summary>
    public void AlphabetizeCheck()
    {
        AlphabetizeCheck(_contactButtons);
    }

    private void ScrollToTop()
    {
        // Stopping first keeps repeated taps from running two tweens on the same scroll rect.
        iTween.Stop(scrollRect.gameObject);
        // Animates verticalNormalizedPosition from its current value to 1, which is the top, over
        // 0.2 seconds, calling OnScrollRectTweenUpdate on every step.
        iTween.ValueTo(scrollRect.gameObject, iTween.Hash(
            "from", scrollRect.verticalNormalizedPosition,
            "to", 1.0f,
            "time", 0.2f,
            "onupdatetarget", gameObject,
            "onupdate", "OnScrollRectTweenUpdate",
            "easetype", iTween.EaseType.easeOutQuad));
    }

    public void OnScrollRectTweenUpdate(float newValue)
    {
        scrollRect.verticalNormalizedPosition = newValue;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        // Cancels a running scroll tween so it does not fight the user's drag.
        iTween.Stop(scrollRect.gameObject);
    }
}
