/*
 * Holds the menu item an object carries, which paper bags read.
 */
using UnityEngine;

public class OrderMenuItemHolder : MonoBehaviour
{
    public OrderMenuItem menuItem;
}
