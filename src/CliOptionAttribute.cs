/*
 * Describes a command-line option on a property and builds the matching System.CommandLine option
 * from it, offering the name and every alias in dash, double-dash and slash forms.
 * CommandLineResolver reads this attribute from each Options property.
 */
using System;
using System.CommandLine;
using System.Linq;

namespace EvteTo.Horizon.Client.Parametric;

internal class CliOptionAttribute : OptionAttribute
{
    public bool IsCaseInsensitive { get; set; } = true;

    public string[] Alias { get; set; }

    public bool Required { get; set; }

    public bool IsHidden { get; set; }
    public CliOptionAttribute(string name) : base(name)
    {
    }

    /// <summary>
    /// For name serverURL and no Alias, this gives -serverURL, --serverURL and /serverURL. Each
    /// extra alias adds three more, grouped by prefix.
    /// </summary>
    private string[] GetAlias()
    {
        var alias = new System.Collections.Generic.List<string>() { Name };
        if (Alias != null)
        {
            alias.AddRange(Alias);
        }

        return alias.Select(a => "-" + a).Concat(
                    alias.Select(a => "--" + a)).Concat(
                    alias.Select(a => "/" + a)).ToArray();
    }

    public Option GetOption(Type paramType)
    {
        // A bool? property is built as Option<bool>, not Option<bool?>.
        if (paramType == typeof(bool?))
        {
            paramType = typeof(bool);
        }

        var option = Activator.CreateInstance(typeof(Option<>).MakeGenericType(paramType), GetAlias(), Description) as Option;
        option.IsRequired = Required;
        option.IsHidden = IsHidden;
        return option;
    }
}
