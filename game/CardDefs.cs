/*
 * Reads every card definition from the cards XML resource on the first use of Instance and keeps
 * them by name. Each card element's attributes fill a GameCardDef, and each child element becomes
 * an ability: ParseAbility builds it recursively from the element name, fills its [FromXml] fields
 * from attributes by reflection, and the constructor wraps it in a holder with trigger, replace,
 * allies and lua settings. A StealthShipAbility is kept apart as the card's before-play ability
 * rather than in Abilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Qualenia.Xml;
using qualenia.Functional;

/// <summary>
/// Every card definition, read once from the cards resource.
/// </summary>
public class CardDefs
{
    static CardDefs sInstance;

    public Dictionary<string, GameCardDef> cardDefs = new Dictionary<string, GameCardDef>();

    public static CardDefs Instance
    {
        get
        {
            // Loaded on the first read and never again; later reads return the same instance.
            if (sInstance == null)
            {
                sInstance = new CardDefs(AppUtils.LoadTextResource("cards", "xml"));
            }
            return sInstance;
        }
    }

    CardDefs(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        foreach (var e in doc.DocumentElement.GetElements("card"))
        {
            var def = new GameCardDef();
            def.name = e.GetRequiredAttribute("name");
            def.cardType = (CardType)Enum.Parse(typeof(CardType), e.GetRequiredAttribute("type"));
            // Missing expansion means Core; a missing faction gives an empty array, not null.
            def.expansion = (StarRealmsExpansion)Enum.Parse(typeof(StarRealmsExpansion), e.GetStringAttribute("expansion", "Core"));
            def.factions = ParseFactions(e.GetStringAttribute("faction"));
            def.cost = e.GetIntAttribute("cost", 0);
            def.health = e.GetIntAttribute("health", 0);
            def.outpost = e.GetBoolAttribute("outpost");
            // Quantity defaults to 0 when the attribute is absent.
            def.qty = e.GetIntAttribute("qty", 0);
            def.excludeWhileDealing = e.GetBoolAttribute("excludeWhileDealing");
            def.scrapOnDestroy = e.GetBoolAttribute("scrapOnDestroy");
            def.acquireToHandAlly = ParseFactions(e.GetStringAttribute("acquireToHandAlly"));
            foreach (var ae in e.ChildNodes.OfType<XmlElement>())
            {
                var ab = ParseAbility(ae);
                // Goes to beforePlayAbility instead of Abilities; a second stealth element on one
                // card replaces the first.
                if (ab is StealthShipAbility)
                {
                    def.beforePlayAbility = Option.Some(ab);
                    continue;
                }
                var h = new CardAbilityHolder();
                h.effect = ab;
                // Trigger defaults to Play; any other value must spell a CardAbilityTrigger name
                // exactly, since Enum.Parse is case-sensitive here and throws on unknown names.
                h.trigger = (CardAbilityTrigger)Enum.Parse(typeof(CardAbilityTrigger), ae.GetStringAttribute("trigger", "Play"));
                h.replace = ae.GetStringAttribute("replace");
                // Without an allies attribute the ability's allies are the card's own factions,
                // the same array object.
                h.allies = ae.HasAttribute("allies") ? ParseFactions(ae.GetAttribute("allies")) : def.factions;
                h.lua = ae.GetStringAttribute("lua");
                def.Abilities.Add(h);
            }
            // A card name seen twice keeps the later definition.
            cardDefs[def.name] = def;
        }
    }

    static StarRealmsFaction[] ParseFactions(string s)
    {
        // "Blob, Star_Empire" gives two factions after trimming; null or empty gives none, and any
        // name Parse does not know throws.
        return string.IsNullOrEmpty(s) ? new StarRealmsFaction[0] : s.Split(',').Select(f => StarRealmsFaction.Parse(f.Trim())).ToArray();
    }

    /// <summary>
    /// The element names the ability class. Its [FromXml] fields come from attributes of the same
    /// name; a sequence or a choice holds its steps as child elements.
    /// </summary>
    static CardAbility ParseAbility(XmlElement e)
    {
        // Children are parsed first, depth first, so a nested sequence or choice is complete
        // before its parent is built.
        var children = e.ChildNodes.OfType<XmlElement>().Select(ParseAbility).ToArray();
        CardAbility ab;
        if (e.Name == "SeqAbility")
        {
            ab = new SeqAbility(children);
        }
        else if (e.Name == "ChoiceAbility")
        {
            // Each choice is shown with its child's own description, e.g. "Add 2 Trade".
            ab = new ChoiceAbility(children.Select(c => new ChoiceItem(c.GetDescription(), c)).ToArray());
        }
        else
        {
            // Any other element name is handed to CreateFromString as the ability's type.
            ab = Qualenia.Object.ObjectExtensions.CreateFromString<CardAbility>(e.Name);
        }
        // GetFields sees public fields only; Choices and Abilities carry no FromXml, so child
        // lists are never overwritten here.
        foreach (var f in ab.GetType().GetFields())
        {
            var fx = f.GetCustomAttribute<FromXml>();
            if (fx == null)
            {
                continue;
            }
            // A required field whose attribute is absent makes GetRequiredAttribute throw; an
            // optional one keeps its default. ChangeType turns the text into the field type, e.g.
            // "3" to int 3.
            if (e.HasAttribute(f.Name) || fx.IsRequired)
            {
                f.SetValue(ab, Convert.ChangeType(e.GetRequiredAttribute(f.Name), f.FieldType));
            }
        }
        if (e.HasAttribute("condition"))
        {
            ab.condition = new AbilityCondition(e.GetAttribute("condition"));
        }
        return ab;
    }

    public GameCardDef GetDef(string name)
    {
        GameCardDef def;
        // An unknown name gives null rather than throwing.
        return cardDefs.TryGetValue(name, out def) ? def : null;
    }
}
