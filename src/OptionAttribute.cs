/*
 * Base attribute that names an option and carries the flags PrintOptions uses to hide credential
 * values and mask sensitive ones when logging.
 */
using System;

namespace EvteTo.Horizon.Client.Parametric;

internal class OptionAttribute : Attribute
{
    public string Name { get; private set; }

    public string Description { get; set; }

    public bool IsSensitiveData { get; set; }
    public bool IsCredential { get; set; }

    public OptionAttribute(string name) => this.Name = name;
}
