/*
 * Declares a controller that adds nothing to ControllerBase and inherits all its behavior.
 */
using UnityEngine;

public class NopController : ControllerBase {
}
