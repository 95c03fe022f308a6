/*
 * Form model for adding a company, checked through data annotations. User and password are
 * required only when Windows authentication is off. While it is on, both read back as empty
 * strings.
 */
using System.ComponentModel.DataAnnotations;

namespace MiveNia.Exporter.Web.Core.Features.CompanySelection.Models;

public class NewCompany
{
    private string _user;
    private string _password;

    [Required]
    public string CompanyName { get; set; }

    [Required]
    public string SqlServer { get; set; }

    [Required]
    public string Database { get; set; }

    [RequiredWhenNotWindowsAuth]
    public string User 
    { 
        get
        {
            // The typed value stays in the backing field, so turning Windows authentication off
            // again brings it back.
            return UseWindowsAuth ? string.Empty : _user;
        }
        set
        {
            _user = value;
        }
    }

    [RequiredWhenNotWindowsAuth]
    public string Password
    {
        get
        {
            return UseWindowsAuth ? string.Empty : _password;
        }
        set
        {
            _password = value;
        }
    }

    public bool UseWindowsAuth { get; set; }
}

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public sealed class RequiredWhenNotWindowsAuthAttribute : ValidationAttribute
{
    /// <summary>
    /// Used on any type other than NewCompany, it fails with a generic message. Otherwise a null,
    /// empty or whitespace value fails only when UseWindowsAuth is false.
    /// </summary>
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (validationContext.ObjectInstance is not NewCompany company)
        {
            return new ValidationResult("ObjectInstance must be a new company");
        }
        else if (!company.UseWindowsAuth && string.IsNullOrWhiteSpace(value as string))
        {
            return new ValidationResult($"{validationContext.DisplayName} is required when Windows Auth is disabled.");
        }
        else
        {
            return ValidationResult.Success;
        }
    }
}
