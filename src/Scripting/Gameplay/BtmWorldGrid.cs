/*
 * Declares BtmWorldGrid as a class with no members.
 */
using UnityEngine;
using Boomlagoon.Json;


public class BtmWorldGrid  {
}
