<?php
// Tests core/plb.core.php over wp_fake.php. Given an iframe position as argument, it only prints the
// settings page, as the constants can be defined once a run.
define('PLB2_NAME', 'Bob\'s Links');
define('PLB2_HELP_URL', 'http://example.com/help');
define('PLB2_HELP_ANCHOR', 'Help...');
define('PLB2_IFRAME_POSTION', isset($argv[1]) ? $argv[1] : 'NONE');
define('PLB2_IFRAME_HEIGHT', '300');
define('PLB2_IFRAME_WIDTH', '400');
define('PLB2_IFRAME_URL', 'http://example.com/frame');
define('PLB2_IFRAME_FRAMEBORDER', '0');
define('PLB2_IFRAME_SCROLLING', 'no');
require_once(__DIR__ . '/wp_fake.php');
require_once(__DIR__ . '/../src/tempDir/core/plb.core.php');
$plb2 = new plb2_core();
$plb2->init();

if (isset($argv[1]))
{
    do_action('admin_init');
    do_action('admin_menu');
    call_user_func($wp_pages['plb2']);
    exit(0);
}

$passed = 0;
$failed = 0;
function check($name, $ok)
{
    global $passed, $failed;
    if ($ok) { $passed++; } else { $failed++; echo "FAIL: $name\n"; }
}
function page($position)
{
    return shell_exec(escapeshellarg(PHP_BINARY) . ' ' . escapeshellarg(__FILE__) . ' ' . $position);
}

$wp_options['plb2_links'] = "WordPress|http://example.com/wp\r\nplugin | http://example.com/plugin\n";
check('the filter links both keywords, and no other word or tag',
    apply_filters('the_content', '<p class="plugin">A wordpress Plugin, not plugins.</p>') ==
    '<p class="plugin">A <a href="http://example.com/wp">wordpress</a> <a href="http://example.com/plugin">Plugin</a>, not plugins.</p>');

$page = page('TOP');
check('the page shows the help link', strpos($page, '<a href="http://example.com/help">Help...</a>') !== false);
check('TOP shows the iframe above the form', strpos($page, '<iframe src="http://example.com/frame" width="400" height="300" frameborder="0" scrolling="no"></iframe><form') !== false
    && substr_count($page, '<iframe') == 1);
check('NONE shows no iframe', strpos(page('NONE'), '<iframe') === false);

echo "$passed passed, $failed failed\n";
exit($failed == 0 ? 0 : 1);
