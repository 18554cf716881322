/*
 * Shows one to eight empty card slots for a numeral's count: HowMany hides the extra slot sprites
 * 2 through 8, then reveals each slot whose number is at most the count, and stores the count in
 * qty.
 */
using UnityEngine;

public class NumeralCardListItem : MonoBehaviour {
  public PackedSprite emptyCard2, emptyCard3, emptyCard4, emptyCard5, emptyCard6, emptyCard7, emptyCard8;

  public int qty { get; set; }

  public void HowMany(int howMany) {
    emptyCard2.Hide(true);
    emptyCard3.Hide(true);
    emptyCard4.Hide(true);
    emptyCard5.Hide(true);
    emptyCard6.Hide(true);
    emptyCard7.Hide(true);
    emptyCard8.Hide(true);

    // qty keeps the raw argument even when it is below 2 or above 8. For example, 5 reveals slots
    // 2 to 5, and 0 or 9 store that number with all or none of the slots beyond the first shown.
    qty = howMany;
    if (howMany >= 2) emptyCard2.Hide(false);
    if (howMany >= 3) emptyCard3.Hide(false);
    if (howMany >= 4) emptyCard4.Hide(false);
    if (howMany >= 5) emptyCard5.Hide(false);
    if (howMany >= 6) emptyCard6.Hide(false);
    if (howMany >= 7) emptyCard7.Hide(false);
    if (howMany >= 8) emptyCard8.Hide(false);
  }
}
