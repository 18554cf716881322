/*
 * Renders one ability row of an expanded card: a role-picked background, a text block and an icon.
 * Tactic rows get plain text with the icon hidden. Ability rows look up the ability record, fill
 * its description with the value and pick the icon animation by name.
 */
using System;

using UnityEngine;

public class CombatCardAbility : MonoBehaviour {

    #region Unity Array Fields

    public UIButton button;
    public PackedSprite backgroundSprite;
    public PackedSprite abilityIcon;
    public SpriteText abilityText;

    #endregion Unity Array Fields

    #region Methods

    public void RedrawTactic(string description) {
        backgroundSprite.PlayAnim("Tactic");
        abilityText.Text = description;
        abilityIcon.Hide(true);
    }

    /// <summary>
    /// For ARMOR, SQUAD and TACTICIAN the value also goes into the header and onto abilityName, so
    /// ARMOR with 2 shows "ARMOR 2:" and plays "ARMOR 2". The default -1 fills any {0} when no
    /// value is passed.
    /// </summary>
    public void Redraw(CardRole cardRole, string abilityName, int abilityValue = -1) {
        backgroundSprite.PlayAnim(cardRole.ToString());

        Ability ability = The.One.csvMgr.GetAbility(abilityName);
        if (ability == null) {
            Debug.LogErrorFormat("ability not found: {0}", abilityName);
            // Returns after only the background has changed, so the row keeps its previous text
            // and icon.
            return;
        }

        string description = ability.description;
        if (description != null && description != string.Empty && description.Contains("{0}")) {
            description = string.Format(description, abilityValue);
        }
        if (ability.name == "ARMOR" || ability.name == "SQUAD" || ability.name == "TACTICIAN") {
            description = ability.name.ToUpper() + " " + abilityValue + ":\n" + description;
            abilityName = abilityName + " " + abilityValue;
        } else {
            description = ability.name.ToUpper() + ":\n" + description;
        }

        abilityText.Text = description;
        abilityIcon.Hide(false);
        if (abilityIcon.GetAnim(abilityName) != null) {
            abilityIcon.PlayAnim(abilityName);
        } else {
            Debug.LogWarning("missing anim for " + abilityName);
        }
    }

    #endregion Methods

}
