/*
 * Shapes a campus address JSON resource: WrpAddresses wraps Addresses, which wraps a list of named
 * points with coordinates and an image. UniversityMapViewModel sets visible itself.
 */
using System;
using System.Collections.Generic;

namespace MiroLia.UniversityMap.Models
{
    public class Address
    {
        public string name { get; set; }
        public Double latitude { get; set; }
        public Double longitude { get; set; }
        public string image { get; set; }
        public bool visible { get; set; }
    }

    public class Addresses
    {
        public List<Address> address { get; set; }
    }

    public class WrpAddresses
    {
        public Addresses Addresses { get; set; }
    }
}
